/*
 * Gender values in the GoogleMobileAds API namespace, starting with Unknown.
 */
namespace GoogleMobileAds.Api
{
	public enum Gender
	{
		Unknown,
		Male,
		Female
	}
}
