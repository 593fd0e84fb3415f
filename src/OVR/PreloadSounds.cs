namespace OVR
{
	/// <summary>
	/// Chooses whether the preload flag on a sound declaration is followed or overridden.
	/// </summary>
	public enum PreloadSounds
	{
		Default, // preloaded if sound declared with preload = true
		Preload, // sound preloaded even if declared with preload = false
		ManualPreload, // sound not preloaded even if declared with preload = true
	}
}
