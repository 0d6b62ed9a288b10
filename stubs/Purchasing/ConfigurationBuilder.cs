// Stand-in for Unity IAP ConfigurationBuilder: collects the product definitions and the Google Play key the store starts with.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        private readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();

        private ConfigurationBuilder(StandardPurchasingModule module)
        {
            products = new HashSet<ProductDefinition>();
        }

        public HashSet<ProductDefinition> products { get; private set; }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder(module);
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            if (googlePlay is T)
            {
                return (T)(object)googlePlay;
            }
            throw new ArgumentException("No store configuration of type " + typeof(T).Name);
        }

        // The stand-in store plays the Google Play store, so a product's id there is its store id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeSpecificId = id;
            if (storeIDs != null)
            {
                foreach (KeyValuePair<string, string> pair in storeIDs)
                {
                    if (pair.Key == GooglePlay.Name)
                    {
                        storeSpecificId = pair.Value;
                    }
                }
            }
            products.Add(new ProductDefinition(id, storeSpecificId, type));
            return this;
        }

        private class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public void SetPublicKey(string key)
            {
            }
        }
    }
}
