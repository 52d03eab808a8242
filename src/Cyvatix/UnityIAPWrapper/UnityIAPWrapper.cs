/*
 * Adapts Unity IAP to the project's store interfaces. Every public call enqueues a coroutine on a
 * private CoroutineQueue, so connect, purchase, restore and product requests run one at a time in
 * call order. Each waiting operation sets m_currentState, starts the Unity IAP request, then polls
 * once per second until an IStoreListener callback or the timeout hands a result to
 * ConnectProcess, PurchaseProcess or RestoringProcess. Those methods raise the event and return to
 * StandBy only while the matching state is current, so whichever of callback or timeout comes
 * first reports, and the other is ignored.
 */
using System.Collections;
using System;

using Cyvatix.Core;
using Cyvatix.StoreCore;
using Cyvatix.Tools;

using Purchasing = UnityEngine.Purchasing;

namespace Cyvatix.UnityIAPWrapper
{
	/// <summary>
	/// Обертка для UnityIAP.
	/// </summary>
	public class UnityIAPWrapper : IStore, IConnection, Purchasing.IStoreListener
	{
		#region Константы

		/// <summary>
		/// Название платформы GooglePlay.
		/// </summary>
		private const string GOOGLE_PLAY_PLATFORM = "GooglePlay";

		/// <summary>
		/// Название платформы AppleAppStore.
		/// </summary>
		private const string APPLE_APP_STORE_PLATFORM = "AppleAppStore";

		/// <summary>
		/// Название платформы MacAppStore.
		/// </summary>
		private const string MAC_APP_STORE_PLATFORM = "MacAppStore";

		/// <summary>
		/// Название платформы WinRT.
		/// </summary>
		private const string WIN_RT_PLATFORM = "WinRT";

		#endregion

		#region Члены

		/// <summary>
		/// Контроллер магазина.
		/// </summary>
		private Purchasing.IStoreController m_storeController;

		/// <summary>
		/// Провайдер расширений магазина.
		/// </summary>
		private Purchasing.IExtensionProvider m_storeExtensionProvider;

		/// <summary>
		/// Текущее состояние.
		/// </summary>
		private StoreState m_currentState;

		/// <summary>
		/// Очередь корутин.
		/// </summary>
		private CoroutineQueue m_coroutineQueue = new Cyvatix.Tools.CoroutineQueue();

		#endregion

		#region События

		/// <summary>
		/// Событие происходит при получении результата подключения.
		/// </summary>
		public event EventHandler<ResultEventArgs> ConnectResult;

		/// <summary>
		/// Событие происходит при получении результата покупки.
		/// </summary>
        public event EventHandler<StorePurchaseResultArgs> Purchased;

		/// <summary>
		/// Событие происходит при получении результата восстановления покупок.
		/// </summary>
		public event EventHandler<ResultEventArgs> Restored;

		/// <summary>
		/// Событие происходит при получении списка продуктов.
		/// </summary>
        public event EventHandler<StoreResponceProductsEventArgs> ProductsResponsed;

		#endregion

		#region Конструкторы

		/// <summary>
		/// Конструктор.
		/// </summary>
        public UnityIAPWrapper(UnityIAPSettings settings)
        {
            // Settings is dereferenced at once below and by every routine, so null is rejected
            // here.
            if (settings == null)
            {
                throw new ArgumentNullException("settings", "Параметр 'settings' равен 'null'.");
            }

            Settings = settings;
			// Products starts as the configured list and is replaced with store data by
			// RequestProductsRoutine.
			Products = Settings.Products;
		}

		#endregion

		#region Свойства

		/// <summary>
		/// Определяет, выполнено ли подключение.
		/// </summary>
		private bool IsConnected
        {
            get
            {
                // Both fields are assigned only in OnInitialized, so this stays false until Unity
                // IAP has initialized, even after a connection timeout.
                return (m_storeController != null && m_storeExtensionProvider != null);
            }
        }

		/// <summary>
		/// Настройки.
		/// </summary>
		public UnityIAPSettings Settings { get; private set; }

		/// <summary>
		/// Продукты.
		/// </summary>
		public Product[] Products { get; private set; }

		#endregion

		#region Публичные методы

		/// <summary>
		/// Метод подключения.
		/// </summary>
		public void Connect()
        {
            // The public methods return at once, and their results arrive only through the events
            // once the queued routine runs.
            m_coroutineQueue.Enqueue(ConnectionRoutine());
        }

		/// <summary>
		/// Метод покупки продукта.
		/// </summary>
		/// <param name="productId">Идентификатор продукта.</param>
		public void PurchaseProduct(string productId)
        {
            m_coroutineQueue.Enqueue(PurchaseProductRoutine(productId));
        }

		/// <summary>
		/// Метод восстановления покупок.
		/// </summary>
		public void RestorePurchases()
        {
            m_coroutineQueue.Enqueue(RestorePurchasesRoutine());
        }

		/// <summary>
		/// Метод запроса списка продуктов.
		/// </summary>
		public void RequestProducts()
        {
            m_coroutineQueue.Enqueue(RequestProductsRoutine());
        }

		#endregion

		#region Приватные методы

		/// <summary>
		/// Метод процесса подключения.
		/// </summary>
		/// <param name="connectionResult">Результат подключения.</param>
		/// <param name="errorMessage">Ошибка.</param>
		private void ConnectProcess(bool connectionResult, string errorMessage = "")
		{
			// Only a pending connection reports. Once a timeout has reported and set StandBy, a
			// late OnInitialized or OnInitializeFailed raises nothing here.
			if(m_currentState == StoreState.Connecting)
			{
				ConnectResult.SafeInvoke(this, new ResultEventArgs(connectionResult, errorMessage));

				m_currentState = StoreState.StandBy;
			}
		}

		/// <summary>
		/// Метод процесса покупки.
		/// </summary>
		/// <param name="result">Результат.</param>
		/// <param name="product">Продукт.</param>
		/// <param name="errorMessage">Ошибка.</param>
		private void PurchaseProcess(PurchaseResult result, Product product = null, string errorMessage = "")
        {
			// Purchase outcomes that arrive while no purchase is awaited do not come here, because
			// ProcessPurchase and OnPurchaseFailed raise Purchased directly in that case.
			if (m_currentState == StoreState.Purchasing)
			{
				Purchased.SafeInvoke(this, new StorePurchaseResultArgs(result, product, errorMessage));

				m_currentState = StoreState.StandBy;
			}
		}

		/// <summary>
		/// Метод процесса восстановления покупок.
		/// </summary>
		private void RestoringProcess(bool restoringResult, string errorMessage = "")
        {
			// Restore results report only while RestorePurchasesRoutine is waiting, so the timeout
			// and the Apple callback cannot both raise Restored.
			if(m_currentState == StoreState.Restoring)
			{
				Restored.SafeInvoke(this, new ResultEventArgs(restoringResult, errorMessage));

				m_currentState = StoreState.StandBy;
			}
		}

		#endregion

		#region Приватные методы конвертации

		/// <summary>
		/// Метод преобразования продукта.
		/// </summary>
		/// <param name="product">Продукт UnityIAP.</param>
		/// <returns>Обобщенный продукт.</returns>
        private Product ConvertProduct(Purchasing.Product product)
        {
            // hasReceipt becomes IsBought, and Price carries the store's localized price string,
            // not a number.
            return new Product()
            {
				ID = product.definition.id,
				StoreId = product.definition.storeSpecificId,
				ProductType = ConvertProductType(product.definition.type),
				Price = product.metadata.localizedPriceString,
				Title = product.metadata.localizedTitle,
				Description = product.metadata.localizedDescription,
                IsBought = product.hasReceipt
            };
        }

		/// <summary>
		/// Метод преобразования типа продукта.
		/// </summary>
		/// <param name="type">Обобщенный тип.</param>
		/// <returns>Тип продукта UnityIAP.</returns>
		private Purchasing.ProductType ConvertProductType(ProductType type)
        {
            // Any value other than the three listed types maps to Consumable.
            switch (type)
            {
                case ProductType.Consumable:
                    return Purchasing.ProductType.Consumable;

                case ProductType.NonConsumable:
                    return Purchasing.ProductType.NonConsumable;

                case ProductType.Subscription:
                    return Purchasing.ProductType.Subscription;

                default:
                    return Purchasing.ProductType.Consumable;
            }
        }

		/// <summary>
		/// Метод преобразования типа продукта.
		/// </summary>
		/// <param name="type">Тип продукта UnityIAP.</param>
		/// <returns>Обобщенный тип.</returns>
        private ProductType ConvertProductType(Purchasing.ProductType type)
        {
            // Any Unity IAP type other than the three listed maps to Consumable.
            switch (type)
            {
                case Purchasing.ProductType.Consumable:
                    return ProductType.Consumable;

                case Purchasing.ProductType.NonConsumable:
                    return ProductType.NonConsumable;

                case Purchasing.ProductType.Subscription:
                    return ProductType.Subscription;

                default:
                    return ProductType.Consumable;
            }
        }

		/// <summary>
		/// Метод преобразования типа магазина.
		/// </summary>
		/// <param name="type">Обобщенный тип.</param>
		/// <returns>Тип магазина UnityIAP.</returns>
		private string ConvertStoreType(Cyvatix.StoreCore.StoreType type)
        {
            // The returned name is the store key for the product's store-specific ID in
            // Purchasing.IDs. For example, StoreType.iOSAppStore gives "AppleAppStore", and
            // unlisted types fall back to the Google Play name.
            switch (type)
            {
				case Cyvatix.StoreCore.StoreType.GooglePlay:
					return GOOGLE_PLAY_PLATFORM;

				case Cyvatix.StoreCore.StoreType.iOSAppStore:
					return APPLE_APP_STORE_PLATFORM;

				case Cyvatix.StoreCore.StoreType.MacAppStore:
					return MAC_APP_STORE_PLATFORM;

				case Cyvatix.StoreCore.StoreType.WindowsStore:
					return WIN_RT_PLATFORM;

				default:
					return GOOGLE_PLAY_PLATFORM;
            }
        }

		#endregion

		#region Корутины

		#region Подключение

		/// <summary>
		/// Корутина подключения.
		/// </summary>
		/// <returns></returns>
        private IEnumerator ConnectionRoutine()
        {
            // When already connected, success is reported at once without changing state, and
            // Initialize is not called again.
            if (IsConnected)
            {
				ConnectResult.SafeInvoke(this, new ResultEventArgs(true, string.Empty));

				yield break;
            }

            // State is set before Initialize so that an immediate OnInitialized or
            // OnInitializeFailed finds Connecting and reports.
            m_currentState = StoreState.Connecting;

            Purchasing.StandardPurchasingModule module = Purchasing.StandardPurchasingModule.Instance();
            Purchasing.ConfigurationBuilder builder = Purchasing.ConfigurationBuilder.Instance(module);

			// The Google Play public key comes from the AppSignature setting.
			builder.Configure<Purchasing.IGooglePlayConfiguration>().SetPublicKey(Settings.AppSignature);
            builder.Configure<Purchasing.IMicrosoftConfiguration>().useMockBillingSystem = true;

            for (int i = 0; i < Settings.Products.Length; i++)
            {
                Product product = Settings.Products[i];

                // Each product is registered under its generic ID, with its StoreId bound to the
                // single store named by Settings.StoreType, so all products share that one store.
                builder.AddProduct(product.ID, ConvertProductType(product.ProductType), new Purchasing.IDs { { product.StoreId, ConvertStoreType(Settings.StoreType) } });
            }

            // Initialize answers asynchronously through OnInitialized or OnInitializeFailed on
            // this object.
            Purchasing.UnityPurchasing.Initialize(this, builder);

            int index = 0;

            // The loop ends when a callback or the timeout moves the state off Connecting, or when
            // IsConnected becomes true.
            while (m_currentState == StoreState.Connecting)
            {
                if (IsConnected)
                {
                    break;
                }

                // index counts one-second waits. With a timeout of 3, the check fails at 0, 1 and
                // 2 and fires on the fourth pass, after about three seconds. ConnectProcess then
                // sets StandBy, and the loop exits after one more wait.
                if (index >= StoreManager.STORE_TIMEOUT)
				{
					ConnectProcess(false, "Timeout");
                }

                index++;

                yield return new UnityEngine.WaitForSeconds(1f);
            }

            yield break;
        }

		#endregion

		#region Покупка продукта

		/// <summary>
		/// Корутина покупки продукта.
		/// </summary>
		/// <param name="productId">Идентификатор продукта.</param>
		/// <returns></returns>
        private IEnumerator PurchaseProductRoutine(string productId)
        {
            if (!IsConnected)
            {
                UnityEngine.Debug.LogError("Подключение не было выполнено.");
				Purchased.SafeInvoke(this, new StorePurchaseResultArgs(PurchaseResult.Fail, string.Empty));

				yield break;
			}

            // WithID gives null for IDs that were not registered at connection.
            Purchasing.Product product = m_storeController.products.WithID(productId);

            if (product == null)
            {
				UnityEngine.Debug.LogError(string.Format("Продукт с идентификатором {0} не найден.", productId));

				Purchased.SafeInvoke(this, new StorePurchaseResultArgs(PurchaseResult.Fail, string.Empty));

				yield break;
            }

            // An owned product reports Success with the converted product instead of starting a
            // new purchase.
            if (product.hasReceipt)
            {
				UnityEngine.Debug.LogWarning(string.Format("Продукт с идентификатором {0} уже куплен.", productId));

				Purchased.SafeInvoke(this, new StorePurchaseResultArgs(PurchaseResult.Success, ConvertProduct(product), string.Empty));

				yield break;
            }

            if (!product.availableToPurchase)
            {
				UnityEngine.Debug.LogError(string.Format("Продукт с идентификатором {0} не доступен для покупки.", productId));

				Purchased.SafeInvoke(this, new StorePurchaseResultArgs(PurchaseResult.Fail, string.Empty));

				yield break;
			}

            // State is set before InitiatePurchase so that ProcessPurchase, OnPurchaseFailed or
            // the deferred callback finds Purchasing.
            m_currentState = StoreState.Purchasing;

            m_storeController.InitiatePurchase(product);

            int index = 0;

            // Only PurchaseProcess leaving Purchasing ends this wait, whether through success,
            // failure, deferral or the timeout below.
            while (m_currentState == StoreState.Purchasing)
            {
                if (index >= StoreManager.STORE_TIMEOUT)
                {
                    PurchaseProcess(PurchaseResult.Fail, null, "Timeout");
                }

                index++;

                yield return new UnityEngine.WaitForSeconds(1f);
            }

            yield break;
        }

		#endregion

		#region Восстановление покупок

		/// <summary>
		/// Корутина восстановления покупок.
		/// </summary>
		/// <returns></returns>
        private IEnumerator RestorePurchasesRoutine()
        {
            if (!IsConnected)
            {
				UnityEngine.Debug.LogError("Подключение не было выполнено.");

				Restored.SafeInvoke(this, new ResultEventArgs(false, string.Empty));

				yield break;
            }

            // State is set before the platform check so that the immediate RestoringProcess(true)
            // on other platforms also passes its state guard.
            m_currentState = StoreState.Restoring;

            // Only iPhone and macOS players ask Apple to restore transactions, and the answer
            // comes back through RestoreTransactions.
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer)
            {
                Purchasing.IAppleExtensions apple = m_storeExtensionProvider.GetExtension<Purchasing.IAppleExtensions>();

                apple.RestoreTransactions((bool result) =>
                {
					RestoreTransactions(result);
				});

                int index = 0;

                while (m_currentState == StoreState.Restoring)
                {
                    if (index >= StoreManager.STORE_TIMEOUT)
                    {
						RestoringProcess(false, "Timeout");
                    }

                    index++;

                    yield return new UnityEngine.WaitForSeconds(1f);
                }
            }
            else
            {
				UnityEngine.Debug.Log("Платформа не поддерживает восстановление покупок.");

				// Other platforms report success at once without any store request.
				RestoringProcess(true);
			}

            yield break;
        }

		#endregion

		#region Запрос продуктов

		/// <summary>
		/// Корутина запроса продуктов.
		/// </summary>
		/// <returns></returns>
		private IEnumerator RequestProductsRoutine()
        {
            if (!IsConnected)
            {
                UnityEngine.Debug.LogError("Подключение не было выполнено.");
                ProductsResponsed.SafeInvoke(this, new StoreResponceProductsEventArgs(false, null));

                yield break;
            }

            // The array matches Settings.Products by index, and a slot stays null when the store
            // has no product with that ID.
            Product[] products = new Product[Settings.Products.Length];

            for (int i = 0; i < Settings.Products.Length; i++)
            {
                Purchasing.Product product = m_storeController.products.WithID(Settings.Products[i].ID);

                if (product != null)
                {
                    products[i] = ConvertProduct(product);
                }
            }

            // The public Products list is replaced before listeners are told.
            Products = products;

            ProductsResponsed.SafeInvoke(this, new StoreResponceProductsEventArgs(true, products));
        }

		#endregion

		#endregion

		#region Методы обратного вызова

		/// <summary>
		/// Метод обратного вызова восстановления покупок.
		/// </summary>
		/// <param name="transactionResult">Результат транзакций.</param>
		private void RestoreTransactions(bool transactionResult)
		{
			// This reaches the Restored event only while the restore routine is still waiting.
			RestoringProcess(transactionResult);
		}

		/// <summary>
		/// Метод обратного вызова отсрочки покупки.
		/// </summary>
		/// <param name="product">Продукт.</param>
		private void PurchaseDeferred(Purchasing.Product product)
		{
			// A deferred purchase ends the wait as Deferred and carries no product.
			PurchaseProcess(PurchaseResult.Deferred, null, "Product Deferred");
		}

		#endregion

		#region Методы интерфейса IStoreListener

		/// <summary>
		/// Метод обратного вызова обработки покупки.
		/// </summary>
		/// <param name="eventArgs">Аргументы.</param>
		/// <returns></returns>
		public Purchasing.PurchaseProcessingResult ProcessPurchase(Purchasing.PurchaseEventArgs eventArgs)
        {
            // The product is converted before the state check so both branches report the same
            // product.
            Product product = ConvertProduct(eventArgs.purchasedProduct);

            // Outside a pending purchase, for example after the timeout has already reported Fail,
            // success is still raised directly so listeners see it.
            if (m_currentState == StoreState.Purchasing)
            {
                PurchaseProcess(PurchaseResult.Success, product);
            }
            else
            {
                Purchased.SafeInvoke(this, new StorePurchaseResultArgs(PurchaseResult.Success, product, string.Empty));
            }

            // Complete tells Unity IAP that the purchase is finished and need not be delivered
            // again.
            return Purchasing.PurchaseProcessingResult.Complete;
        }

		/// <summary>
		/// Метод обратного вызова ошибки покупки.
		/// </summary>
		/// <param name="product">Идентификатор продукта.</param>
		/// <param name="purchaseFailureReason">Причина ошибки.</param>
		/// <returns></returns>
		public void OnPurchaseFailed(Purchasing.Product product, Purchasing.PurchaseFailureReason purchaseFailureReason)
        {
			UnityEngine.Debug.LogError(string.Format("Ошибка покупки. Продукт: '{0}', Причина: {1}", product.definition.storeSpecificId, purchaseFailureReason));

			// Failures outside a pending purchase are still raised, without changing state.
			if (m_currentState == StoreState.Purchasing)
            {
                PurchaseProcess(PurchaseResult.Fail, null, purchaseFailureReason.ToString());
            }
            else
            {
                Purchased.SafeInvoke(this, new StorePurchaseResultArgs(PurchaseResult.Fail, purchaseFailureReason.ToString()));
            }
        }

		/// <summary>
		/// Метод обратного вызова инициализации.
		/// </summary>
		/// <param name="controller">Контроллер магазина.</param>
		/// <param name="extensions">Провайдер расширений магазина.</param>
		/// <returns></returns>
		public void OnInitialized(Purchasing.IStoreController controller, Purchasing.IExtensionProvider extensions)
        {
            // Storing both fields makes IsConnected true, which also ends the connection loop.
            m_storeController = controller;
            m_storeExtensionProvider = extensions;

            // The Apple deferred-purchase listener routes deferred purchases into
            // PurchaseDeferred.
            Purchasing.IAppleExtensions apple = m_storeExtensionProvider.GetExtension<Purchasing.IAppleExtensions>();

            apple.RegisterPurchaseDeferredListener(new Action<Purchasing.Product>((Purchasing.Product product) =>
            {
				PurchaseDeferred(product);
			}));

            // Success is reported only if the connection routine is still waiting.
            ConnectProcess(true);
        }

		/// <summary>
		/// Метод обратного вызова ошибки инициализации.
		/// </summary>
		/// <param name="error">Причина ошибки.</param>
		/// <returns></returns>
		public void OnInitializeFailed(Purchasing.InitializationFailureReason error)
        {
            UnityEngine.Debug.LogError("Подключение не выполнено.");

            // Reasons not listed get only the general message, and every reason is passed on as
            // the error text.
            switch (error)
            {
                case Purchasing.InitializationFailureReason.AppNotKnown:
                    UnityEngine.Debug.LogError("Приложение неправильно загружено на соответствующей консоли издателя.");
                    break;

                case Purchasing.InitializationFailureReason.PurchasingUnavailable:
                    UnityEngine.Debug.LogError("Покупки выключены в настройках устройства.");
                    break;

                case Purchasing.InitializationFailureReason.NoProductsAvailable:
                    UnityEngine.Debug.LogError("Нет доступных продуктов для покупки.");
                    break;
            }

            ConnectProcess(false, error.ToString());
        }

		#endregion
	}
}
