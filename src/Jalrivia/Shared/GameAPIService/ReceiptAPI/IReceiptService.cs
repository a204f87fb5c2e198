/*
 * Contract that accepts receipts for validation and reports each outcome through one of the three
 * string callbacks given to Initialize.
 */
using System;

namespace Jalrivia.Shared.GameAPIService.ReceiptAPI
{
	public interface IReceiptService
	{
		void Initialize(Action<string> ReceiptIsValidCallbackInit, Action<string> ReceiptIsInvalidCallbackInit, Action<string> DelayValidationCallbackInit);
		void AddReceiptAndValidate(Receipt receipt);
	}
}
