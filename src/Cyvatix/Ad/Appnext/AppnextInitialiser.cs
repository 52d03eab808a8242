/*
 * Inspector-configured factory for the Appnext integration: Initialise builds an AppnextWrapper
 * from the assigned settings asset and preloads interstitials when _withPreload is set, which it
 * is by default.
 */
using UnityEngine;

namespace Cyvatix.Ad.Appnext
{
    public class AppnextInitialiser : WrapperInitialiser
    {
        [SerializeField] AppnextSettings _settings = default;
        [SerializeField,
         Tooltip("Осуществить ли предзагрузки при инициализации")]
        bool _withPreload = true;

        public AppnextInitialiser()
        {
        }

        public override AdWrapper Initialise()
        {
            if (_settings != null)
            {
                AppnextWrapper wrapper = new AppnextWrapper(_settings, _withPreload);
                return wrapper;
            }
            else
            {
                // With no settings asset assigned, errors are logged and null is returned, so
                // callers must handle a missing wrapper.
                Debug.LogError("[AppnextInitialiser]: отсутствует файл настроек в инициализаторе");
                Debug.Log("[AppnextInitialiser]: define CYVATIX_AD_MOB not enabled");
                return null;
            }
        }
    }
}
