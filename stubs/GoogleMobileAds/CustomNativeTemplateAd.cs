// Stand-in for Google Mobile Ads CustomNativeTemplateAd: the type CustomNativeEventArgs carries; the game calls no member of it.
namespace GoogleMobileAds.Api
{
    public class CustomNativeTemplateAd
    {
    }
}
