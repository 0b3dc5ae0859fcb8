// Stand-in of Unity IAP (a billing service): no purchase completes here, so no product has a receipt unless a test gives it one.
using System;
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
        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();

        /// <summary>Raised with the bought product when a purchase completes, which the unpaid store never does.</summary>
        public class OnPurchaseCompletedEvent
        {
            private readonly List<Action<Product>> listeners = new List<Action<Product>>();
            public void AddListener(Action<Product> call) { listeners.Add(call); }
        }

        private void Start()
        {
            GetComponent<UI.Button>().onClick.AddListener(() => IAPButtonStoreManager.Instance.InitiatePurchase(productId));
        }

        public class IAPButtonStoreManager
        {
            public static IAPButtonStoreManager Instance { get; private set; } = new IAPButtonStoreManager();
            public StoreController StoreController = new StoreController();

            static IAPButtonStoreManager() { Engine.Resetting += () => Instance = new IAPButtonStoreManager(); }

            /// <summary>The store is unpaid: the request completes nothing.</summary>
            public void InitiatePurchase(string productId)
            {
                Debug.Log("Purchasing: " + productId + " was not paid for");
            }
        }
    }
}
