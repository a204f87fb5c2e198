/*
 * Validates queued receipts through PlayFab's iOS and Google Play endpoints and sorts each failure
 * by its error message. Permanent rejections drop the receipt and fire the invalid callback.
 * Temporary ones fire the delay callback and keep the receipt queued, and any other error keeps it
 * queued silently for the next pass.
 */
using Jalrivia.Shared.GameAPIService.WalletAPI;
using PlayFab;
using PlayFab.ClientModels;
using System;

namespace Jalrivia.Shared.GameAPIService.ReceiptAPI
{
	class ReceiptServicePlayfab : ReceiptService
	{
		public ReceiptServicePlayfab (){}

		public override void ValidateReceiptIOS (Receipt receipt)
		{
			PlayFab.ClientModels.ValidateIOSReceiptRequest req =
				new ValidateIOSReceiptRequest()
			{ 
				ReceiptData = receipt.GetReceiptData(),
				CurrencyCode = receipt.GetCurrencyCode(),
				PurchasePrice = receipt.GetPurchasePrice()
			};

			PlayFabClientAPI.ValidateIOSReceipt ( req, 
			delegate(ValidateIOSReceiptResult result)
			{			
				SuccessfulValidation(receipt);
			},
			delegate(PlayFabError error)
			{
				// Matching is on the error message text, so any message not listed here falls to
				// the default case.
				switch (error.ErrorMessage)
				{
					case "InvalidReceipt":
					case "ReceiptAlreadyUsed":
					case "NoMatchingCatalogItemForReceipt":
					case "InvalidCurrencyCode":
					case "InvalidVirtualCurrency":
					case "ReceiptDoesNotContainInAppItems":
					case "ReceiptContainsMultipleInAppItems":
						// Removed and saved before the callback, so the queue is already current
						// when the callback runs.
						RemoveFromQueueAndPersist(receipt);
						ReceiptIsInvalidCallback.Invoke (receipt.GetProductID());
						break;
					case "DownstreamServiceUnavailable":
					case "InvalidParams":
					case "InvalidBundleID":
						// The receipt stays in the queue and is sent again on the next
						// ValidateReceipts pass.
						DelayValidationCallback.Invoke(receipt.GetProductID());
						break;
					default: // keep in queue.
						break;		
				}
			});
		}

		public override void ValidateReceiptAndroid (Receipt receipt)
		{
			// PurchasePrice is in cents; Convert.ToUInt32 throws OverflowException on a negative
			// price.
			ValidateGooglePlayPurchaseRequest req = 
				new ValidateGooglePlayPurchaseRequest(){ 
					ReceiptJson = receipt.GetSignatureData(), 
					Signature = receipt.GetSignature(), 
					CurrencyCode = receipt.GetCurrencyCode(),
					PurchasePrice = Convert.ToUInt32 (receipt.GetPurchasePrice()),
			};

			PlayFabClientAPI.ValidateGooglePlayPurchase ( req, 
			delegate(ValidateGooglePlayPurchaseResult result)
			{			
				SuccessfulValidation(receipt);
				D.Log("Purchase Validation Succeeded! " + receipt.GetProductID());
			},
			delegate(PlayFabError error)
			{
				D.Log("Error Message! " + error.ErrorMessage);
				switch (error.ErrorMessage)
				{
					case "InvalidReceipt":
					case "ReceiptAlreadyUsed":
					case "NoMatchingCatalogItemForReceipt":
						RemoveFromQueueAndPersist(receipt);
						ReceiptIsInvalidCallback.Invoke (receipt.GetProductID());
						break;
					// A cancelled receipt is treated as temporary here; the iOS path does not list
					// this message.
					case "ReceiptCancelled":
					case "InvalidParams":
						DelayValidationCallback.Invoke(receipt.GetProductID());
						break;
					default: // keep in queue.
						break;		
				}
			});
		}

		protected override void SuccessfulValidation(Receipt receipt)
		{
			base.SuccessfulValidation(receipt);
		}
	}
}
