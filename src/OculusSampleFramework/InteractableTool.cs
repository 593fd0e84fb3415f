/*
 * Tool input phases and tag flags, where All at -1 sets every bit.
 */
using System;
using UnityEngine;

namespace OculusSampleFramework
{
	public enum ToolInputState
	{
		Inactive,
		PrimaryInputDown,
		PrimaryInputDownStay,
		PrimaryInputUp
	}

	[Flags]
	public enum InteractableToolTags { None = 0x0, Ray = 0x1, Poke = 0x4, All = -1 }
}
