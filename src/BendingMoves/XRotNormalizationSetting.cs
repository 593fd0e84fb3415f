namespace BendingMoves
{
	using UnityEngine;

	/// <summary>
	/// Serializable so Unity can store the arm pitch correction with the recording.
	/// </summary>
	[System.Serializable]
	public struct XRotNormalizationSetting
	{
		public Vector3 xRotOffsetArms;
		public Quaternion xRotOffsetArmsQ;

		/// <summary>
		/// Separate anchors for the right and left arm.
		/// </summary>
		public Vector3 xRotArmAnchorR;
		public Vector3 xRotArmAnchorL;
	} // End of struct XRotNormalizationSetting
} // End of namespace BendingMoves
