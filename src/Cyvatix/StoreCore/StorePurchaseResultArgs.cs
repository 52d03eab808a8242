/*
 * Event data for a purchase outcome. The shorter constructor leaves Product null, as
 * StoreManager's failure path uses it, and the message is optional.
 */
using System;

namespace Cyvatix.StoreCore
{
	public class StorePurchaseResultArgs: EventArgs
	{
		public Product Product { get; private set; }

		public PurchaseResult Result { get; private set; }

		public string Message { get; private set; }

		public StorePurchaseResultArgs(PurchaseResult result, string message = "")
		{
			Result = result;
			Message = message;
		}

		public StorePurchaseResultArgs(PurchaseResult result, Product product, string message = "")
		{
			Result   = result;
			Product  = product;
			Message = message;
		}
	}
}
