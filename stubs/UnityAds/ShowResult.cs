// Stand-in for Unity Ads ShowResult: the outcomes the game's result callback tells apart.
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
