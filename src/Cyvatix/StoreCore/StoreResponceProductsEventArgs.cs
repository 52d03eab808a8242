/*
 * Event data for a product request: a success flag and the product list, which StoreManager passes
 * as null on failure.
 */
using System;

namespace Cyvatix.StoreCore
{
	public class StoreResponceProductsEventArgs: EventArgs
	{
		public bool IsSuccess { get; private set; }

		public Product[] Products { get; private set; }

		public StoreResponceProductsEventArgs(bool isSuccess, Product[] products)
		{
			IsSuccess = isSuccess;
			Products = products;
		}
	}
}
