// Stand-in for the app-store billing plugin (PelriTor.IAP: vg_IAPManagers and IAPHandler): no store is reached and every
// purchase ends unpaid; only a test's own call to IAPHandler.setPaidForTests(true) lets purchases be paid. The end of a
// purchase reaches the game as the plugin's scene object tells it: IAPHandler's onPurchaseFinish(paid, product).
using System;
using UnityEngine;
using UnityEngine.Events;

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
        internal IAPHandler _handler;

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

        /// <summary>Buys the product: paid never, unless a test set the stand-in paid. The handler hears how it ended.</summary>
        public bool BuyProduct(string productID)
        {
            bool paid = _initialized && IAPHandler._paid;
            if (_handler != null)
                _handler.onPurchaseFinish.Invoke(paid, new IAPProduct(productID));
            return paid;
        }
    }

    public class IAPHandler : MonoBehaviour
    {
        [Serializable]
        public class PurchaseFinishEvent : UnityEvent<bool, vg_IAPManagers.IAPProduct> { }

        internal static bool _paid;

        public PurchaseFinishEvent onPurchaseFinish = new PurchaseFinishEvent();

        public static void setPaidForTests(bool paid)
        {
            _paid = paid;
        }

        void Awake()
        {
            vg_IAPManagers.instance._handler = this;
        }

        void OnDestroy()
        {
            if (vg_IAPManagers.instance._handler == this)
                vg_IAPManagers.instance._handler = null;
        }

        public vg_IAPManagers.IAPProduct getProductByID(string productID)
        {
            return new vg_IAPManagers.IAPProduct(productID);
        }
    }
}
