/*
 * Builds the AdColony video wrapper from a settings asset assigned in the Inspector and passes on
 * whether to preload. A missing asset logs an error and yields null instead of a wrapper.
 */
using UnityEngine;

namespace Cyvatix.Ad.AdColony
{
    public class AdColonyInitialiser : WrapperInitialiser
    {
        [SerializeField]
        private AdColonySettings _settings;
        [SerializeField, Tooltip("Осуществить ли предзагрузки при инициализации")]
        private bool _withPreload = true;

        public override AdWrapper Initialise()
        {
            if(_settings != null)
            {
                // The wrapper starts connecting in its own constructor.
                AdColonyWrapper wrapper = new AdColonyWrapper(_settings, _withPreload);
                return wrapper;
            }
            else
            {
                Debug.LogError("[AppnextInitialiser]: отсутствует файл настроек в инициализаторе");
                Debug.Log("[AppnextInitialiser]: define CYVATIX_AD_MOB not enabled");
                return null;
            }
        }
    }
}
