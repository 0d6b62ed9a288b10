// Stand-in for Audience Network AdSize: only the banner size the game asks for.
namespace AudienceNetwork
{
    public enum AdSize
    {
        BANNER_HEIGHT_50
    }
}
