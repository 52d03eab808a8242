/*
 * Singleton front for a single registered store. A store is registered once and then connected: a
 * store that implements IConnection reports back through ConnectResult, and any other store counts
 * as connected at once. A purchase, restore or product request subscribes a handler on the store,
 * records the operation in m_currentState and calls the store. The handler sets StandBy,
 * unsubscribes and re-raises the result from the manager. Requests made before registration and
 * connection raise their failure event straight away and never reach the store.
 */
using System;
using Cyvatix.Core;
using UnityEngine;

namespace Cyvatix.StoreCore
{
	public class StoreManager
	{
		public static StoreManager Instance
		{
			get
			{
				return Singleton<StoreManager>.Instance;
			}
		}

		public static int STORE_TIMEOUT = 5;

		/// <summary>
		/// Set by Connect for a store without IConnection, or by the store's connection result.
		/// </summary>
		public bool IsConnected { get; private set; }

		public bool HasRegister
		{
			get
			{
				return !(m_store == null);
			}
		}

		/// <summary>
		/// Null when no store is registered or connected.
		/// </summary>
		public Product[] Products
		{
			get
			{
				if(!CheckReady())
				{
					return null;
				}

				return m_store.Products;
			}
		}


		public event EventHandler<ResultEventArgs>                    Connected;

		public event EventHandler<StorePurchaseResultArgs>            Purchased;

		public event EventHandler<ResultEventArgs>                    Restored;

		public event EventHandler<StoreResponceProductsEventArgs>     ProductsResponsed;

		private IStore       m_store;

		private StoreState   m_currentState;

		/// <summary>
		/// Регистрация магазина.
		/// Одновременно может быть зарегистрирован только один, повторная регистрация игнорируется с предупреждением.
		/// </summary>
		public void Register(IStore store)
		{
			if(m_store != null)
			{
				Debug.LogWarning("Попытка повторной регистрации магазина.");
				return;
			}

			m_store = store;
		}

		/// <summary>
		/// Without a store it reports failure through Connected. A store without IConnection
		/// becomes connected without any Connected event being raised.
		/// </summary>
		public void Connect()
		{
			if(m_store == null)
			{
			    Debug.LogWarning("Нет зарегистрированного магазина.");
			    this.Connected.SafeInvoke(this, new ResultEventArgs(false, string.Empty));
				return;
			}


			IConnection connection = m_store as IConnection;
			
			// Магазин требует подключения.
			if(connection != null)
			{
				m_currentState = StoreState.Connecting;
				// The handler is attached before Connect is called because a store may answer
				// synchronously, as TestStore does; in the other order that result would be lost.
				connection.ConnectResult += OnConnectResult;
				connection.Connect();
			}
			else
			{
				IsConnected = true;
			}
		}

		public void PurchaseProduct(string alias)
		{
			if(!CheckReady())
			{
				this.Purchased.SafeInvoke(this, new StorePurchaseResultArgs(PurchaseResult.Fail));
				return;
			}

			m_currentState         = StoreState.Purchasing;
			m_store.Purchased      += OnPurchase;
			m_store.PurchaseProduct(alias);
		}

		public void RestorePurchases()
		{
			if (!CheckReady())
			{
				this.Restored.SafeInvoke(this, new ResultEventArgs(false, string.Empty));
				return;
			}

			m_currentState         = StoreState.Restoring;
			// Purchased is also subscribed, so purchases the store reports during a restore are
			// forwarded.
			m_store.Purchased      += OnPurchase;
			m_store.Restored       += OnRestore;
			m_store.RestorePurchases();
		}

		public void RequestProducts()
		{
			if (!CheckReady())
			{
				this.ProductsResponsed.SafeInvoke(this, new StoreResponceProductsEventArgs(false, null));
				return;
			}

			m_currentState         = StoreState.ProductsRequsting;
			m_store.ProductsResponsed += OnProductsResponse;
			m_store.RequestProducts();
		}

		/// <summary>
		/// Проверяет готовность, магазин должен быть зарегистрирован и к нему должно быть подключение.
		/// </summary>
		private bool CheckReady()
		{
			if (m_store == null)
			{
				Debug.LogWarning("Нет зарегистрированного магазина.");
				return false;
			}

			if (!IsConnected)
			{
				Debug.LogWarning("Нет подключенного магазина.");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Unsubscribes only when a plain purchase is pending. During a restore it stays attached
		/// until OnRestore removes it, so each restored item reaches Purchased. A sender that is
		/// not an IStore throws TypeNotExpectedException.
		/// </summary>
		private void OnPurchase(object sender, StorePurchaseResultArgs e)
		{
			IStore store = sender as IStore;
			if (store == null)
			{
				throw new TypeNotExpectedException(string.Format("Expected type: '{0}', sender type: '{1}'.", typeof(IStore).FullName, sender.GetType().FullName));
			}

			if(m_currentState == StoreState.Purchasing)
			{
				m_currentState = StoreState.StandBy;
				store.Purchased   -= OnPurchase;

			}
			this.Purchased.SafeInvoke(this, e);
		}

		private void OnRestore(object sender, ResultEventArgs e)
		{
			IStore store = sender as IStore;
			if (store == null)
			{
				throw new TypeNotExpectedException(string.Format("Expected type: '{0}', sender type: '{1}'.", typeof(IStore).FullName, sender.GetType().FullName));
			}

			m_currentState    = StoreState.StandBy;
			store.Purchased  -= OnPurchase;
			store.Restored   -= OnRestore;
			this.Restored.SafeInvoke(this, e);
		}

		private void OnProductsResponse(object sender, StoreResponceProductsEventArgs e)
		{
			IStore store = sender as IStore;
			if (store == null)
			{
				throw new TypeNotExpectedException(string.Format("Expected type: '{0}', sender type: '{1}'.", typeof(IStore).FullName, sender.GetType().FullName));
			}

			m_currentState    = StoreState.StandBy;
			store.ProductsResponsed -= OnProductsResponse;
			this.ProductsResponsed.SafeInvoke(this, e);
		}

		/// <summary>
		/// e.Success decides IsConnected. After a failed connection, purchase, restore and product
		/// calls fail at once until Connect is called again.
		/// </summary>
		private void OnConnectResult(object sender, ResultEventArgs e)
		{
			IConnection connection = sender as IConnection;
			if (connection == null)
			{
				throw new TypeNotExpectedException(string.Format("Expected type: '{0}', sender type: '{1}'.", typeof(IConnection).FullName, sender.GetType().FullName));
			}

			m_currentState              = StoreState.StandBy;
			connection.ConnectResult   -= OnConnectResult;
			IsConnected                 = e.Success;
			this.Connected.SafeInvoke(this, e);
		}
	}
}
