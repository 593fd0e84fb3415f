/*
 * Priority levels ordered from -2 to 2, with Default at zero.
 */
namespace OVR
{
	public enum SoundPriority
	{
		VeryLow = -2,
		Low = -1,
		Default = 0,
		High = 1,
		VeryHigh = 2,
	}
}
