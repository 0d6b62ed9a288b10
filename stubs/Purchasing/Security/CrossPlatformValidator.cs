// Stand-in for Unity IAP CrossPlatformValidator: it refuses every receipt (throws IAPSecurityException), so the game grants nothing for it.
namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("[iap] receipt refused: the stand-in validator accepts no receipt");
        }
    }
}
