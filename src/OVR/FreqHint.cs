/*
 * Three frequency hint values, with None as the zero default.
 */
namespace OVR
{
	public enum FreqHint{
		None,
		Wide,
		Narrow,
	}
}
