/*
 * Hand pose identifiers numbered 0 to 3, with Default first.
 */
namespace OVRTouchSample
{
	public enum HandPoseId
	{
		Default,
		Generic,
		PingPongBall,
		Controller
	}
}
