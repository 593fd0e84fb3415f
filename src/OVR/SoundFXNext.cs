namespace OVR
{
	/// <summary>
	/// Sets how the next sound effect is chosen from a group.
	/// </summary>
	public enum SoundFXNext
	{
		Random, // not same as any other sound effect with the same GUID
		Sequential,
	}
}
