namespace BendingMoves
{
	/// <summary>
	/// Shared constants for the bending moves recorder; changing them affects every recording made
	/// after the change.
	/// </summary>
	public static class BMOptions {

		/// <summary>
		/// Recording speed of Recorder.
		/// </summary>
		public const float REC_SPEED = 0.01f;

		/// <summary>
		/// The default bending moves resources folder placed under Resources folder.
		/// </summary>
		public const string DEFAULT_BENDING_MOVES_RESOURCES_FOLDER = "BendingMoves";

	}
}
