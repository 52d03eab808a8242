/*
 * Builds the AdMob wrapper from a settings asset assigned in the Inspector and passes on whether
 * to preload. A missing asset logs an error and yields null instead of a wrapper.
 */
using UnityEngine;

namespace Cyvatix.Ad.AdMob
{
    public class AdMobInitialiser : WrapperInitialiser
    {
        [SerializeField]
        private AdMobSettings _settings;
        [SerializeField, Tooltip("Осуществить ли предзагрузки при инициализации")]
        private bool _withPreload = true;

        public override AdWrapper Initialise()
        {
            if(_settings != null)
            {
                AdMobWrapper wrapper = new AdMobWrapper(_settings, _withPreload);
                return wrapper;
            }
            else
            {
                Debug.LogError("[AdMobInitialiser]: отсутствует файл настроек в инициализаторе");
                return null;
            }
        }
    }
}
