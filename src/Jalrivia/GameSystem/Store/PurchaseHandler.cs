/*
 * Unity component for store purchase events; on an unexpected store error it logs the code and
 * passes a localized title and message to ShowMessage.
 */
using UnityEngine;
using System.Collections.Generic;

using Jalrivia.Shared.Localization;

// ReSharper disable CheckNamespace

namespace Jalrivia.GameSystem.Store
{
    public class PurchaseHandler : MonoBehaviour
    {
        public PurchaseHandler() {}

        void OnUnexpectedErrorInStore(int error)
        {
            // Code zero skips the log, but the message is still passed on; for example, error 3
            // logs STORE FAILED: 3.
            if (error != 0)
                Debug.LogError("STORE FAILED: " + error);

            // Both strings are looked up by key through Localization.Get.
            ShowMessage(Localization.Get("ERROR_ALERT_TITLE"), Localization.Get("ERROR_PURCHASE_PROCESSING_FAILED"));
        }

        void OnMarketPurchaseCancelled(PurchasableVirtualItem pvi)
        {
        }

        void OnMarketPurchase(
            PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
        {
        }

        public void DidValidateReceipt(string productId)
        {
        }

        public void DidRejectReceipt(string productId)
        {
        }

        public void DidDelayReceiptValidation(string productId)
        {
        }

        public void OnDestroy()
        {
        }

        private void ShowMessage(string title, string msg)
        {
        }

        void OnApplicationPause(bool paused)
        {
        }
    }
}
