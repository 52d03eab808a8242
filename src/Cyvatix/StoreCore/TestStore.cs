/*
 * In-memory store for testing that answers every call synchronously with the outcomes given to its
 * constructor for connecting, purchasing, restoring and listing products.
 */
using System;
using Cyvatix.AdvertisingCore;
using Cyvatix.Core;
using UnityEngine;

namespace Cyvatix.StoreCore
{
	public class TestStore : IConnection, IStore
	{
		private bool           m_canConnect;
		private PurchaseResult m_canPurchase;
		private bool           m_canRestore;
		private bool           m_canRequest;
		private Product[]      m_products;

		public Product[] Products
		{
			get
			{
				return this.m_products;
			}
		}

		/// <summary>
		/// canPurchase is a PurchaseResult rather than a flag, so any purchase outcome can be
		/// simulated.
		/// </summary>
		public TestStore(bool canConnect, PurchaseResult canPurchase, bool canRestore, bool canRequest, Product[] fakeProducts)
		{
			m_canConnect  = canConnect;
			m_canPurchase = canPurchase;
			m_canRequest  = canRequest;
			m_canRestore  = canRestore;
			m_products    = fakeProducts;
		}

		public event EventHandler<ResultEventArgs>                ConnectResult;

		public event EventHandler<StoreResponceProductsEventArgs> ProductsResponsed;

		public event EventHandler<StorePurchaseResultArgs>        Purchased;

		public event EventHandler<ResultEventArgs>                Restored;

		public void Connect()
		{
			ConnectResult.SafeInvoke(this, new ResultEventArgs(m_canConnect));
		}

		/// <summary>
		/// The product is marked bought before the result is raised, whatever result was
		/// configured, so a Fail result still sets IsBought; an unknown id gives a null product in
		/// the event args.
		/// </summary>
		public void PurchaseProduct(string productId)
		{
			Product product = GetProduct(productId);
			if (product != null)
			{
				product.IsBought = true;
			}
			Purchased.SafeInvoke(this, new StorePurchaseResultArgs(m_canPurchase, GetProduct(productId)));
		}

		public void RequestProducts()
		{
			ProductsResponsed.SafeInvoke(this, new StoreResponceProductsEventArgs(m_canRequest, m_products));
		}

		public void RestorePurchases()
		{
			Restored.SafeInvoke(this, new ResultEventArgs(m_canRestore));
		}

		/// <summary>
		/// Linear search by ID; returns null when the array is null or empty, or when no ID
		/// matches.
		/// </summary>
		private Product GetProduct(string id)
		{
			if (m_products == null || m_products.Length < 1)
			{
				return null;
			}

			for(int i = 0; i < m_products.Length; i++)
			{
				if(m_products[i].ID == id)
				{
					return m_products[i];
				}
			}

			return null;
		}
	}
}
