/*
 * Scene component that, on Awake, registers a TestStore built from inspector values unless a store
 * is already registered, then calls Utils.DestroyComponent on itself.
 */
using Cyvatix.Ad;
using Cyvatix.AdvertisingCore;
using Cyvatix.Core;
using Cyvatix.StoreCore;
using UnityEngine;

namespace Cyvatix.StoreCore
{
	[AddComponentMenu("Cyvatix/AdvertisingCore/TestStoreInitializer")]
	public class TestStoreInitializer : MonoBehaviour
	{
		public string[]        FakeProducts;
		public bool            CanConnect  = true;
		public PurchaseResult  CanPurchase = PurchaseResult.Success;
		public bool            CanRestore  = true;
		public bool            CanRequest  = true;

		private void Awake()
		{
			Initialize();
			Utils.DestroyComponent(this, true);
		}

		private void Initialize()
		{
			if (!StoreManager.Instance.HasRegister)
			{
				// Each id in FakeProducts becomes a Product with only ID set, in the same order.
				StoreManager.Instance.Register(new TestStore(CanConnect, CanPurchase, CanRestore, CanRequest, System.Array.ConvertAll(FakeProducts, id => new Product() { ID = id })));
			}
		}
	}
}
