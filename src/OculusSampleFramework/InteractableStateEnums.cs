/*
 * Two parallel four-step enums that run from default or none through proximity and contact to
 * action.
 */
namespace OculusSampleFramework
{
  public enum InteractableState 
  {
    Default,
    ProximityState,
    ContactState,
    ActionState,
  }

  public enum InteractableCollisionDepth
  {
    None,
    Proximity,
    Contact,
    Action,
  }
}
