/*
 * Runs in-app purchases through Unity IAP and hands receipts to a receipt service for validation.
 * InitializeStore registers each product id as consumable and starts Unity IAP, whose
 * OnInitialized callback later stores the controller and extension provider. PurchaseProductID
 * keeps one pair of success and failure callbacks and starts the purchase with a five-second
 * timeout step on the supplied task. ProcessPurchase cancels that step, builds a Receipt from the
 * store receipt and submits it. The receipt service's valid or invalid callback then fires the
 * matching stored callback once.
 */
using System;
using System.Collections.Generic;
using Jalrivia.Shared.TaskSystem;
using Jalrivia.Shared.Base;
using UnityEngine;
using UnityEngine.Purchasing;
using Jalrivia.Shared.GameAPIService.ReceiptAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.GameSystem.Analytics;
using Newtonsoft.Json;

namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    public class IAPStore : IInAppPurchaseAPI, IStoreListener
    {
        //Unity
        private static IStoreController m_StoreController;
        /// <summary>
        /// Static, so the controller and extension provider set by OnInitialized are shared by
        /// every IAPStore instance.
        /// </summary>
        private static IExtensionProvider m_StoreExtensionProvider;
        /// <summary>
        /// Product ids passed to InitializeStore; ProcessPurchase builds receipts only for ids in
        /// this list.
        /// </summary>
        private List<string>               products;   

		//Playfab
		private IReceiptService receiptService;		

        private static IAPStore instance;
        /// <summary>
        /// Task that the purchase timeout step is appended to. InitializeStore sets it, and it must
        /// be set before any purchase starts.
        /// </summary>
        private Task task;
        /// <summary>
        /// The appended timeout step, kept so StoreCallbackReceived can cancel it; null when no
        /// step is pending.
        /// </summary>
        private Task timeOutTask;
        private float timeOutElapsedTime;
        /// <summary>
        /// Callbacks from the latest PurchaseProductID call. Each is cleared after it fires, so
        /// each result is reported at most once.
        /// </summary>
        private Action<string> onSuccess;
        private Action<string> onFailure;
        private static  Action<bool>     onRestoreResult = null;

        /// <summary>
        /// Initializes the store. This should always be called within a task, or else it will just
        /// be an immediate call and doesn't do much good because it doesn't respect the frame rate.
        /// </summary>
        public void InitializeStore(List<string> productsList, Task mainTask)
        {
            // If App not already Initialized then run Initialize
            if (!IsInitialized())
            {
                // Products are stored first because the private InitializeStore reads
                // this.products to build the configuration.
                this.products = productsList;
                // Unity IAP initializes asynchronously, and IsInitialized stays false until
                // OnInitialized arrives, so a second call in that window starts initialization
                // again.
                this.InitializeStore();
                this.task = mainTask;
                this.receiptService = ServiceLocator.Get<IReceiptService>();
                // The receipt service reports back through these three methods, which drive the
                // stored purchase callbacks.
                this.receiptService.Initialize(this.ReceiptIsValidCallback, this.ReceiptIsInvalidCallback, this.DelayValidationCallback);
            }
        }

        /// <summary>
        /// With no products it only logs an error and never starts Unity IAP, so IsInitialized
        /// stays false.
        /// </summary>
        private void InitializeStore()
        {
            if (this.products != null && this.products.Count > 0)
            {
                ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

                for(int i = 0; i < this.products.Count; i++)
                {
                    builder.AddProduct(this.products[i], ProductType.Consumable);
                }

                UnityPurchasing.Initialize(this, builder);
            }
            else
            {
                D.Error("IAPStore No products available to initialize the store");
            }
        }

        /// <summary>
        /// Starts a purchase only when the store is ready and the product exists and is available.
        /// In every other case it only logs, and neither stored callback is called.
        /// </summary>
        private void ProcessPurchaseProduct(string productId)
        {
            if (IsInitialized())
            {
                UnityEngine.Purchasing.Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    // The timeout step is set up before InitiatePurchase, since ProcessPurchase
                    // cancels whatever step timeOutTask holds.
                    TimeoutForStoreResponse();

                    D.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // ... buy the product. Expect a response either through
                    // ProcessPurchase or OnPurchaseFailed asynchronously.  
                    m_StoreController.InitiatePurchase(product);
                }

                else
                {
                    D.Log("PurchaseProductID: FAIL. Not purchasing product, either is not found or is not available for purchase : {0}",
                    productId);
                }
            }
            
            else
            {
                D.Log("Store Not Initialized");
            }
            }

        public bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null && this.products != null && this.products.Count > 0;
        }

        /// <summary>
        /// A new call replaces any callbacks still held from an earlier purchase.
        /// </summary>
        public void PurchaseProductID(string productId, Action<string> onSuccess, Action<string> onFailure)
        {
            this.onSuccess = onSuccess;
            this.onFailure = onFailure;

            this.ProcessPurchaseProduct(productId);
        }

        /// <summary>
        /// The price, description, title and currency lookups read m_StoreController directly, so
        /// OnInitialized must have run first. An unknown id logs an error and returns an empty
        /// string.
        /// </summary>
        public string GetProductLocalizedPrice(string productId)
        {
            UnityEngine.Purchasing.Product product = m_StoreController.products.WithID(productId);
            if (product != null)
            {
                return m_StoreController.products.WithID(productId).metadata.localizedPriceString;
            }

            D.Error("Unable to find product {0}", productId);

            return string.Empty;
        }

        public string GetProductLocalizedDescription(string productId)
        {
            UnityEngine.Purchasing.Product product = m_StoreController.products.WithID(productId);
            if (product != null)
            {
                return m_StoreController.products.WithID(productId).metadata.localizedDescription;
            }

            D.Error("Unable to find product {0}", productId);

            return string.Empty;
        }

        public string GetProductLocalizedTitle(string productId)
        {
            UnityEngine.Purchasing.Product product = m_StoreController.products.WithID(productId);
            if (product != null)
            {
                return product.metadata.localizedTitle;
            }

            D.Error("Unable to find product {0}", productId);

            return string.Empty;
        }

        public string GetProductCurrencyISO(string productId)
        {
            UnityEngine.Purchasing.Product product = m_StoreController.products.WithID(productId);
            if (product != null)
            {
                return product.metadata.isoCurrencyCode;
            }

            D.Error("Unable to find product {0}", productId);

            return string.Empty;
        }

        //
        // --- IStoreListener
        //

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            D.Log( "IAPStore Initialized");

            // Purchasing has succeeded initializing. Collect our Purchasing references.
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;
        }

        /// <summary>
        /// Reported only if a failure callback is already set; with none set the failure is
        /// dropped.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            if (this.onFailure != null)
            {
                this.onFailure(string.Format("IAPStore InitializationFailureReason: {0} ", error));
                this.onFailure = null;
            }
        }

        /// <summary>
        /// Reports the failure reason and transaction id once through the stored failure callback.
        /// </summary>
        public void OnPurchaseFailed(UnityEngine.Purchasing.Product i, PurchaseFailureReason p)
        {
            if (this.onFailure != null)
            {
                this.onFailure(string.Format("IAPStore InitializationFailureReason: {0}, on transactionID {1}", p.ToString(), i.transactionID));
                this.onFailure = null;
            }
        }

        /// <summary>
        /// Unity IAP calls this for each completed transaction. Returning Complete marks the
        /// transaction finished whether or not validation later succeeds. Ids outside this.products
        /// are completed with no receipt work.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {

            // The store has answered, so the pending timeout step is cancelled first.
            this.StoreCallbackReceived();

            var product = args.purchasedProduct;

            if (this.products.Contains(product.definition.id))
            {
                Dictionary<string,string> purchaseData = new Dictionary<string,string>();
                purchaseData["productId"] = product.definition.id;
                purchaseData["currencyCode"] = product.metadata.isoCurrencyCode;
                purchaseData["purchasePrice"] = product.metadata.localizedPrice.ToString();

                var payloadStr = product.receipt;

                // The receipt is parsed in two levels. The outer JSON must hold a Payload string,
                // which is itself JSON with signature and json fields, and a missing key throws
                // KeyNotFoundException from the indexer.
                Dictionary<string,string> receiptData = JsonConvert.DeserializeObject<Dictionary<string,string>>(payloadStr);
                var receiptPayloadStr = receiptData["Payload"];
                Dictionary<string,string> receiptPayloadData = JsonConvert.DeserializeObject<Dictionary<string,string>>(receiptPayloadStr);
                purchaseData["signature"] = receiptPayloadData["signature"];
                purchaseData["signedData"] = receiptPayloadData["json"].ToString();

                var receipt = new Receipt(purchaseData);

                // Success is not reported here; the purchase callbacks fire only when the receipt
                // service answers.
                this.receiptService.AddReceiptAndValidate(receipt);

                ClydeEventBuilder.PurchaseEventCLYDE(args);

            }


            return PurchaseProcessingResult.Complete;
        }

        private void FinalizePurchase(string productID)
        {
            // IAP Confirmed
            if (this.onSuccess != null)
            {
                this.onSuccess(productID);
                this.onSuccess = null;
            }
        }

        private void ReceiptIsValidCallback(string productID)
        {
            D.Log("[InAppPurchase] ReceiptIsValid Callback!");
            this.FinalizePurchase(productID);
        }

        private void ReceiptIsInvalidCallback(string productID)
        {
            D.Log("[InAppPurchase] ReceiptIsInvalid Callback!");

            if (this.onFailure != null)
            {
                this.onFailure(string.Format("Receipt validation failed for {0}", productID));
                this.onFailure = null;
            }
        }

        /// <summary>
        /// Only logs; both stored callbacks are kept.
        /// </summary>
        private void DelayValidationCallback(string productID)
        {
            D.Log("[InAppPurchase] Delay validation Callback!");
        }

        /// <summary>
        /// Appends a step to the shared task that returns false until timeOutElapsedTime reaches 5
        /// seconds and true after that. It accumulates Time.deltaTime on each call, which at 60
        /// frames per second is about 300 calls.
        /// </summary>
        void TimeoutForStoreResponse()
        {
            this.timeOutElapsedTime = 0f;

            this.task.then("StartTimeOut", (t, dt) =>
            {
                if(this.timeOutElapsedTime < 5f)
                {
                    this.timeOutElapsedTime += Time.deltaTime;
                    return false;
                }

                return true;
            });

            this.timeOutTask = this.task.last();
        }

        void StoreCallbackReceived()
        {
            if(this.timeOutTask != null)
            {
                this.timeOutTask.cancel();
                this.timeOutTask = null;
            }
        }

        /// <summary>
        /// Does nothing before initialization. On iPhone and macOS players it asks the Apple
        /// extension to restore transactions and only logs the result flag. Restored transactions
        /// come back through ProcessPurchase. Other platforms only log.
        /// </summary>
        public void RestorePurchases()
        {
            if (!this.IsInitialized())
            {
                return;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                D.Log((object)"RestorePurchases started ...");
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions((result) =>
                {
                    D.Log("RestorePurchases continuing: {0}. If no further messages, no purchases available to restore.", result);
                });

            }
            else
            {
                D.Log("RestorePurchases FAIL. Not supported on this platform. Current = {0}", Application.platform);
            }
        }

    }
}
