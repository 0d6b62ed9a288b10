// Stand-in for Unity IAP UnityPurchasing: starts the stand-in store with the builder's products; the listener hears back on the next frame.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<ProductDefinition> definitions = new List<ProductDefinition>(builder.products);
            Debug.Log("[iap] store starting with " + definitions.Count + " products");
            StubEngine.Later(() =>
            {
                // This fails only when the list is empty. Unity IAP also fails when the store
                // knows none of the products, which this stub never checks.
                if (definitions.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                StubStore.Controller controller = new StubStore.Controller(listener);
                foreach (ProductDefinition definition in definitions)
                {
                    controller.products.Add(StubStore.MakeProduct(definition));
                }
                listener.OnInitialized(controller, new StubStore.Extensions());
            });
        }
    }
}
