// Stand-in for Google Mobile Ads AdPosition: only the position the game places its banner at.
namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Bottom
    }
}
