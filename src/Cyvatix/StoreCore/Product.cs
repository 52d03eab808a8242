/*
 * Serializable store item record; TestStore matches purchases on ID and sets IsBought.
 */
using UnityEngine;

namespace Cyvatix.StoreCore
{
	[System.Serializable]
	public class Product
	{
		public ProductType ProductType;
		public bool IsBought;
		public string ID       = string.Empty;
		public string StoreId  = string.Empty;
		public string Title    = string.Empty;
		public string Description = string.Empty;
		public string Price = string.Empty;
	}
}
