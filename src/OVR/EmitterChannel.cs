/*
 * Integer codes for an emitter channel, with None set below zero.
 */
namespace OVR
{
	public enum EmitterChannel
	{
		None = -1,
		Reserved = 0,
		Any = 1,
	};
}
