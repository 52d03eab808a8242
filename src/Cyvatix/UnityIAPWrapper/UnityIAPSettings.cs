using UnityEngine;

using Cyvatix.StoreCore;

namespace Cyvatix.UnityIAPWrapper
{
	/// <summary>
	/// Класс настроек для магазина UnityIAP.
	/// </summary>
	[CreateAssetMenu(fileName = "UnityIAPSettings", menuName = "Cyvatix/UnityIAP/UnityIAPSettings")]
	public class UnityIAPSettings : ScriptableObject
    {
		#region Переменные

		/// <summary>
		/// Тип магазина.
		/// </summary>
		[SerializeField] private StoreType m_storeType = StoreType.GooglePlay;

		/// <summary>
		/// Продукты.
		/// </summary>
		[SerializeField] private Product[] m_products;

		/// <summary>
		/// Подпись.
		/// </summary>
		[SerializeField] private string m_appSignature = string.Empty;

		#endregion

		#region Свойства

		/// <summary>
		/// Тип магазина.
		/// </summary>
		public StoreType StoreType
		{
			get { return m_storeType; }
		}

		/// <summary>
		/// Продукты.
		/// </summary>
		public Product[] Products
		{
			// Returns the serialized array itself. The wrapper loops over it, so it must not be
			// null.
			get { return m_products; }
		}

		/// <summary>
		/// Подпись.
		/// </summary>
		public string AppSignature
		{
			// Passed to the Google Play configuration as the public key.
			get { return m_appSignature; }
		}

		#endregion
	}
}
