/*
 * UI display types, where the last value, 3, counts the three before it.
 */
namespace OculusSampleFramework
{
	public enum EUiDisplayType
	{
		EUDT_WorldGeoQuad,
		EUDT_OverlayQuad,
		EUDT_None,
		EUDT_MaxDislayTypes,
	};
}
