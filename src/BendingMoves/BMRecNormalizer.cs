namespace BendingMoves
{
	using UnityEngine;

	/// <summary>
	/// Serializable so Unity can store the normalization applied to a recording alongside it.
	/// </summary>
	[System.Serializable]
	public struct NormalizationSetting
	{
		/// <summary>
		/// The recorded pose that the offsets below are measured from.
		/// </summary>
		public BMRecData origin;

		public Vector3 posOffset;

		/// <summary>
		/// Each offset is kept both as Euler angles and as a quaternion, so the two must be updated
		/// together.
		/// </summary>
		public Vector3 yRotOffsetHead;
		public Quaternion yRotOffsetHeadQ;

		public Vector3 yRotOffsetArms;
		public Quaternion yRotOffsetArmsQ;
	} // End of struct NormalizationSetting

	/// <summary>
	/// Per-player corrections to body height and arm length, applied to recorded moves.
	/// </summary>
	[System.Serializable]
	public struct BodyPropAdjustments
	{
		/*
		 * Adjustment of player's height
		 */
		// head tracker's height when the player is standing straightly
		// the head tracker position is not at the top of the head
		public float headHeightDelta;

		/*
		 * About shoulder parts
		 */
		// distance: from head tracker to level of hand controller
		// the horizontal level in shoulder or torso
		public float headToArmLevelDistDelta;

		// scale factor for arm length
		// user can make their avatars arm longer or shorter
		public float armScaleFactor;
	} // End of struct BodyPropAdjustments
} // End of namespace BendingMoves
