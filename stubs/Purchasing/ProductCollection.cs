// Stand-in for Unity IAP ProductCollection: the store's products (all, WithID).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        private readonly List<Product> products = new List<Product>();

        public Product[] all
        {
            get { return products.ToArray(); }
        }

        // By the product's id, else by its id in the store; null when the store has no such product.
        public Product WithID(string id)
        {
            Product found = products.Find(p => p.definition.id == id);
            if (found == null)
            {
                found = products.Find(p => p.definition.storeSpecificId == id);
            }
            return found;
        }

        internal void Add(Product product)
        {
            products.Add(product);
        }
    }
}
