// Stand-in for Unity IAP Product: a store product (definition, metadata, availability, receipt once bought).
namespace UnityEngine.Purchasing
{
    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public bool availableToPurchase { get; internal set; }

        // Null until the store answers a purchase of this product as paid.
        public string receipt { get; internal set; }
    }
}
