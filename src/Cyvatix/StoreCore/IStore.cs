using System;
using Cyvatix.Core;

namespace Cyvatix.StoreCore
{
	public interface IStore
	{
		Product[] Products { get; }

		event EventHandler<StorePurchaseResultArgs>        Purchased;

		event EventHandler<ResultEventArgs>                Restored;

		event EventHandler<StoreResponceProductsEventArgs> ProductsResponsed;

		void PurchaseProduct(string productId);

		void RestorePurchases();

		void RequestProducts();
	}
}
