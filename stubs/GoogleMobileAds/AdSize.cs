// Stand-in for Google Mobile Ads AdSize: only the standard banner size the game asks for.
namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);

        public AdSize(int width, int height)
        {
        }
    }
}
