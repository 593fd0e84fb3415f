/*
 * Interaction phases Enter, Stay and Exit, numbered 0 to 2.
 */
namespace OculusSampleFramework
{
	public enum InteractionType
	{
		Enter,
		Stay,
		Exit,
	}
}
