/*
 * Keeps a queue of purchase receipts awaiting server validation, saved as JSON in PlayerPrefs so
 * unvalidated purchases survive restarts. Initialize reloads the saved queue, requires all three
 * result callbacks and resubmits every pending receipt. Subclasses make the platform calls and
 * report back through SuccessfulValidation, RemoveFromQueueAndPersist or the callbacks. A receipt
 * leaves the queue only when one of those removes it.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Jalrivia.Shared.GameAPIService.ReceiptAPI
{
	public abstract class ReceiptService : IReceiptService
	{
		private const string	keyReceiptQueue = "RECEIPTS_QUEUE";
		protected List<Receipt>	receiptQueue;

		public Action<string>   ReceiptIsValidCallback;
		public Action<string>   ReceiptIsInvalidCallback;
		public Action<string>   DelayValidationCallback;

		protected ReceiptService()
		{
		}

		public void Initialize(Action<string> ReceiptIsValidCallbackInit,
		                       Action<string> ReceiptIsInvalidCallbackInit,
		                       Action<string> DelayValidationCallbackInit)
		{
			// Loading comes first so receipts saved in an earlier session are retried along with
			// new ones.
			LoadPendingReceipts();
			ReceiptIsValidCallback = ReceiptIsValidCallbackInit;
			ReceiptIsInvalidCallback = ReceiptIsInvalidCallbackInit;
			DelayValidationCallback = DelayValidationCallbackInit;

			// Throws before any request is sent, so a server reply never finds a null callback.
			ValidateCallbacks();
			ValidateReceipts();
		}

		public void ValidateReceipts()
		{
			foreach ( Receipt receipt in receiptQueue )
			{
				ValidateReceipt(receipt);
			}
		}
		public abstract void ValidateReceiptIOS(Receipt receipt);
		public abstract void ValidateReceiptAndroid(Receipt receipt);

		public void AddReceiptAndValidate(Receipt receipt)
		{
			// The receipt is saved before validation so the purchase is kept if the app exits
			// before the server answers; then every queued receipt is submitted again, not only
			// the new one.
			receiptQueue.Add(receipt);

			PersisteQueue();
			ValidateReceipts();
		}

		protected void LoadPendingReceipts()
		{
			receiptQueue = new List<Receipt>();

			try
			{
				var rq = JsonConvert.DeserializeObject(
					PlayerPrefs.GetString(keyReceiptQueue),
					typeof(List<Dictionary<string, string>>)) as List<Dictionary<string, string>>;

				if (rq != null)
				{
					foreach (var rqi in rq)
					{
						// An entry missing a key throws and stops the loop; receipts read before
						// it stay queued and the error is logged.
						receiptQueue.Add(new Receipt(rqi));
					}
				}
			}
			catch ( Exception e )
			{
				Debug.LogError("Failed to deserialize receipts: " + e.ToString());
			}
		}

		protected void ValidateReceipt(Receipt receipt)
		{
			// Every receipt is sent down the Android validation path, whatever its origin.
			ValidateReceiptAndroid(receipt);
		}

		protected void PersisteQueue()
		{
			var rq = new List<Dictionary<string, string>>();
			foreach (var r in receiptQueue)
			{
				rq.Add(r.AsDictionary());
			}

			PlayerPrefs.SetString(keyReceiptQueue, JsonConvert.SerializeObject(rq));
		}

		// No receipts should be pending unless all callbacks are defined.
		protected void ValidateCallbacks()
		{
			if ( ReceiptIsValidCallback == null ||
			     ReceiptIsInvalidCallback == null ||
			     DelayValidationCallback == null )
			{
				throw new System.Exception("ReceiptsService requires all delegates.");
			}
		}

		protected void RemoveFromQueueAndPersist(Receipt receipt)
		{
			// List.Remove matches by reference, so the exact instance held in the queue must be
			// passed.
			receiptQueue.Remove(receipt);
			PersisteQueue();
		}

		protected virtual void SuccessfulValidation(Receipt receipt)
		{
			D.Log("Successful Validation");
			RemoveFromQueueAndPersist(receipt);
			ReceiptIsValidCallback.Invoke(receipt.GetProductID());
		}
	}
}
