/*
 * Two fade directions, In and Out, numbered 0 and 1.
 */
namespace OVR
{
	public enum Fade
	{
		In,
		Out,
	}
}
