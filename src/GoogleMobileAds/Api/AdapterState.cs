/*
 * Two adapter readiness states: not ready and ready.
 */
namespace GoogleMobileAds.Api
{
	public enum AdapterState
	{
		NotReady,
		Ready
	}
}
