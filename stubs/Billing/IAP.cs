// Stand-in for the app-store billing plugin (PelriTor.IAP: vg_IAPManagers and IAPHandler): no store is reached and every
// purchase ends unpaid. The end of a purchase reaches the game as the plugin's scene object tells it: IAPHandler's
// onPurchaseFinish(paid, product).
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
        }

        /// <summary>Buys the product: never paid. The handler hears how it ended.</summary>
        public bool BuyProduct(string productID)
        {
            if (_handler != null)
                _handler.onPurchaseFinish.Invoke(false, new IAPProduct(productID));
            return false;
        }
    }

    public class IAPHandler : MonoBehaviour
    {
        [Serializable]
        public class PurchaseFinishEvent : UnityEvent<bool, vg_IAPManagers.IAPProduct> { }

        public PurchaseFinishEvent onPurchaseFinish = new PurchaseFinishEvent();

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
