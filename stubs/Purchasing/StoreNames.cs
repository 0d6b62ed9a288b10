// Stand-in for Unity IAP's store names (GooglePlay.Name, AppleAppStore.Name).
namespace UnityEngine.Purchasing
{
    public class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }
}
