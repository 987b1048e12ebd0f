// Stand-in for Unity IAP's Product (UnityEngine.Purchasing): the members StorePanelItem reads.
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
    }
}
