/*
 * Inspector-configured factory that builds a ChartboostWrapper from the assigned
 * ChartboostSettings asset, passing _withPreload, true by default, so that ads are requested at
 * start.
 */
using UnityEngine;

namespace Cyvatix.Ad.ChartboostAd
{
    public class ChartboostInitialiser : WrapperInitialiser
    {
        [SerializeField] ChartboostSettings _settings = default;
        [SerializeField,
         Tooltip("Осуществить ли предзагрузки при инициализации")]
        bool _withPreload = true;

        public ChartboostInitialiser()
        {
        }

        public override AdWrapper Initialise()
        {
            if (_settings != null)
            {
                ChartboostWrapper wrapper = new ChartboostWrapper(_settings, _withPreload);
                return wrapper;
            }
            else
            {
                // Without a settings asset the errors are logged and null is returned for the
                // caller to handle.
                Debug.LogError("[AppnextInitialiser]: отсутствует файл настроек в инициализаторе");
                Debug.Log("[AppnextInitialiser]: define CYVATIX_AD_MOB not enabled");
                return null;
            }
        }
    }
}
