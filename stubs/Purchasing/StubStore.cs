// Stand-in for the app store behind Unity IAP: every purchase is answered unpaid (OnPurchaseFailed) unless a test sets Paid;
// prices come from a table tests may fill, and a product not in it has no store price.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public static class StubStore
    {
        // Only tests set this. When true, a purchase is answered with a receipt and ProcessPurchase
        // (the receipt validator still refuses it); when false (always, outside tests) it fails unpaid.
        public static bool Paid;

        // Product id -> price in US dollars, as the store would list it. Tests may fill it.
        public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();

        private static int transactions;

        internal static Product MakeProduct(ProductDefinition definition)
        {
            decimal price;
            string priceString = string.Empty;
            if (Prices.TryGetValue(definition.id, out price))
            {
                priceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
            }
            else
            {
                price = 0m;
            }
            return new Product(definition, new ProductMetadata(priceString, definition.id, string.Empty, "USD", price));
        }

        private static string MakeReceipt(Product product)
        {
            transactions++;
            string transactionId = "stub-transaction-" + transactions;
            string payload = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "orderId", transactionId },
                { "productId", product.definition.storeSpecificId },
            });
            return JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "Store", GooglePlay.Name },
                { "TransactionID", transactionId },
                { "Payload", payload },
            });
        }

        internal class Controller : IStoreController
        {
            private readonly IStoreListener listener;

            public Controller(IStoreListener listener)
            {
                this.listener = listener;
                products = new ProductCollection();
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("[iap] purchase asked: " + product.definition.id);
                StubEngine.Later(() =>
                {
                    if (Paid)
                    {
                        product.receipt = MakeReceipt(product);
                        Debug.Log("[iap] purchase answered paid: " + product.definition.id);
                        listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                    else
                    {
                        Debug.Log("[iap] purchase answered unpaid: " + product.definition.id);
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                });
            }

            public void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action successCallback, Action<InitializationFailureReason> failCallback)
            {
                List<ProductDefinition> definitions = new List<ProductDefinition>(additionalProducts);
                StubEngine.Later(() =>
                {
                    foreach (ProductDefinition definition in definitions)
                    {
                        if (products.WithID(definition.id) == null)
                        {
                            products.Add(MakeProduct(definition));
                        }
                    }
                    successCallback();
                });
            }
        }

        internal class Extensions : IExtensionProvider, IAppleExtensions
        {
            public T GetExtension<T>() where T : IStoreExtension
            {
                if (this is T)
                {
                    return (T)(object)this;
                }
                return default(T);
            }

            // Nothing was ever paid for, so there is nothing to restore.
            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("[iap] restore asked: nothing restored");
                StubEngine.Later(() => callback(false));
            }
        }
    }
}
