// Stand-in of Unity IAP (a billing service): no purchase completes here, so no product has a receipt unless a test gives it one.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class Product
    {
        public string receipt;
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

        public Product WithID(string id)
        {
            if (!products.TryGetValue(id, out Product p)) products[id] = p = new Product();
            return p;
        }
    }

    public class StoreController
    {
        public ProductCollection products = new ProductCollection();
    }

    public class IAPButton : MonoBehaviour
    {
        public class IAPButtonStoreManager
        {
            public static IAPButtonStoreManager Instance { get; private set; } = new IAPButtonStoreManager();
            public StoreController StoreController = new StoreController();

            static IAPButtonStoreManager() { Engine.Resetting += () => Instance = new IAPButtonStoreManager(); }
        }
    }
}
