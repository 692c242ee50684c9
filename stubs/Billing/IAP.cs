// Stand-in for the app-store billing plugin (PelriTor.IAP: vg_IAPManagers and IAPHandler): no store is reached and every purchase stays unpaid; only a test's own call to IAPHandler.setPaidForTests(true) lets purchases be paid.
using UnityEngine;

namespace PelriTor.IAP
{
    public class vg_IAPManagers
    {
        public class IAPProduct
        {
            public string productID;

            public IAPProduct(string productID)
            {
                this.productID = productID;
            }
        }

        public static readonly vg_IAPManagers instance = new vg_IAPManagers();

        bool _initialized;

        public static vg_IAPManagers GetInstance()
        {
            return instance;
        }

        public void Init()
        {
            InitializePurchasing(false);
        }

        public void InitializePurchasing(bool debug)
        {
            _initialized = true;
        }

        /// <summary>True when the purchase was paid: never, unless a test set the stand-in paid.</summary>
        public bool BuyProduct(string productID)
        {
            return _initialized && IAPHandler._paid;
        }
    }

    public class IAPHandler : MonoBehaviour
    {
        internal static bool _paid;

        public static void setPaidForTests(bool paid)
        {
            _paid = paid;
        }

        public vg_IAPManagers.IAPProduct getProductByID(string productID)
        {
            return new vg_IAPManagers.IAPProduct(productID);
        }
    }
}
