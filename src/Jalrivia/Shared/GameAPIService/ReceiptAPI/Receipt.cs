/*
 * Holds a purchase receipt with its product, currency, price in cents and signature data. It is
 * built from and written back to a string dictionary so it can be queued as JSON. Two receipts are
 * compared using only their signature and signed data.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Jalrivia.Shared.GameAPIService.ReceiptAPI
{
	public class Receipt
	{
		public const string kProductId = "productId";
		public const string kCurrencyCode = "currencyCode";
		public const string kPurchasePrice = "purchasePrice";
		public const string kReceiptData = "receiptData";
		public const string kSignature = "signature";
		public const string kSignedData = "signedData";

		private string productId;
		private string currencyCode;
		/// <summary>
		/// Held in hundredths of the currency unit.
		/// </summary>
		private int purchasePrice;
		private string receiptData = null;
		private string signature = string.Empty;
		private string signedData = string.Empty;

		/// <summary>
		/// Each listed key must be present, or the dictionary indexer throws; receiptData is never
		/// read from the input.
		/// </summary>
		public Receipt(Dictionary<string, string> dict)
		{
			productId = dict[Receipt.kProductId];
			currencyCode = dict[Receipt.kCurrencyCode];
			// For example, "4.99" becomes 499; Convert.ToInt32 rounds to the nearest integer
			// instead of truncating, so small float error just below 499 still gives 499.
			purchasePrice = System.Convert.ToInt32(float.Parse(dict[Receipt.kPurchasePrice]) * 100);
			receiptData = null;
			signature = dict[Receipt.kSignature];
			signedData = dict[Receipt.kSignedData];
		}

		public Dictionary<string, string> AsDictionary()
		{
			var dict = new Dictionary<string, string>();

			dict[kProductId] = productId;
			dict[kCurrencyCode] = currencyCode;
			// Reverses the cents conversion, 499 back to "4.99", so a saved receipt parses to the
			// same price; receiptData is not written.
			dict[kPurchasePrice] = (purchasePrice / 100f).ToString();
			dict[kSignature] = signature;
			dict[kSignedData] = signedData;

			return dict;
		}

		public bool IsReceiptEqualTo(Receipt anotherReceipt)
		{
			return signature == anotherReceipt.signature && signedData == anotherReceipt.signedData;
		}

		public string GetProductID()
		{
			return productId;
		}

		public string GetCurrencyCode()
		{
			return currencyCode;
		}

		public int GetPurchasePrice()
		{
			return purchasePrice;
		}

		public string GetReceiptData()
		{
			return receiptData;
		}

		public string GetSignature()
		{
			return signature;
		}

		public string GetSignatureData()
		{
			return signedData;
		}
	}
}
