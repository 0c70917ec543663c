/*
 * Native ad type enum whose only member is CustomTemplate.
 */
namespace GoogleMobileAds.Api
{
	public enum NativeAdType
	{
		CustomTemplate
	}
}
