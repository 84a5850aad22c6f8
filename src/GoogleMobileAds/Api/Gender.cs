/*
 * Gender values for ad targeting; Unknown is first, so default(Gender) is Unknown.
 */
using GoogleMobileAds;

namespace GoogleMobileAds.Api
{
    public enum Gender
    {
        Unknown,
        Male,
        Female,
    }
}
