/*
 * Exposes a collider with its owning interactable and its collision depth.
 */
using UnityEngine;

namespace OculusSampleFramework
{
	public interface ColliderZone
	{
		Collider Collider { get; }
		Interactable ParentInteractable { get; }
		InteractableCollisionDepth CollisionDepth { get; }
	}
}
