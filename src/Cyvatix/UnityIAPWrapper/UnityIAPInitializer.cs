/*
 * When the scene object wakes, this component builds the Unity IAP store wrapper from the assigned
 * settings and registers it with StoreManager, then passes itself to Utils.DestroyComponent.
 * Registration happens only while StoreManager has no registered store, so a later initializer
 * leaves the first store in place. Missing settings only log an error and register nothing.
 */
using UnityEngine;

using Cyvatix.Core;
using Cyvatix.StoreCore;

namespace Cyvatix.UnityIAPWrapper
{
	/// <summary>
	/// Инициализатор магазина UnityIAP.
	/// </summary>
	[AddComponentMenu("Cyvatix/UnityIAP/UnityIAPInitializer")]
	public class UnityIAPInitializer : MonoBehaviour
    {
		#region Настройки

        /// <summary>
        /// Настройки.
        /// </summary>
        [SerializeField]
        [Tooltip("Настройки.")]
        public UnityIAPSettings Settings;

		#endregion

		#region Приватные методы Unity

		/// <summary>
		/// Событие происходит при пробуждении скрипта.
		/// </summary>
        private void Awake()
        {
            Initialize();

            Utils.DestroyComponent(this, true);
        }

		#endregion

		#region Приватные методы

		/// <summary>
		/// Метод инициализации.
		/// </summary>
		private void Initialize()
        {
            if (Settings != null)
            {
                if (!StoreManager.Instance.HasRegister)
                {
					UnityIAPWrapper unityIAP = new UnityIAPWrapper(Settings);

					StoreManager.Instance.Register(unityIAP);
				}
            }
            else
            {
				Debug.LogError("[UnityIAPInitializer] Настройки не заданы.");
			}
        }

		#endregion
	}
}
