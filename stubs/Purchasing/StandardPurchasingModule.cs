// Stand-in for Unity IAP StandardPurchasingModule: the module the builder is made from; holds the mock-billing switch the game sets.
namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule instance;

        private StandardPurchasingModule()
        {
        }

        public bool useMockBillingSystem { get; set; }

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
            {
                instance = new StandardPurchasingModule();
            }
            return instance;
        }
    }
}
