/*
 * Loads the plugin once, then switches a controller GameObject on and off with the plugin's
 * lifecycle. The Init constructor stores the logger, builds the version string and creates the
 * generated settings. OnEnable needs those settings, so it must run after the constructor. The
 * static enabled setter creates or destroys the controller.
 */
using IPA;
using IPA.Config;
using IPA.Config.Stores;
using IPA.Loader;
using IPA.Logging;
using System;
using UnityEngine;
using IPALogger = IPA.Logging.Logger;

namespace PrireLio
{
    [Plugin(RuntimeOptions.SingleStartInit)]
    internal class Plugin
    {
        protected static Plugin instance { get; private set; }
        internal static readonly string Name = "PrireLio";
        internal static readonly string MenuName = "PrireLio";
        public static string version { get; private set; }
        protected static IPALogger _log;
        internal static PrireLioController pluginController => PrireLioController.instance;

        internal static void Log(string message)
        {
            // The null-conditional call drops messages logged before the constructor stores the
            // logger.
            _log?.Debug(message);
        }
        internal static void Log(Exception e)
        {
            _log?.Debug(e);
        }
        static bool _enabled;
        internal static bool enabled
        {
            get { return _enabled; }
            set
            {
                // Setting the current value again returns early, so repeated enables never add a
                // second controller.
                if (_enabled == value)
                    return;
                _enabled = value;
                if (value)
                {
                    if (pluginController == null)
                    {
                        GameObject go = new GameObject("PrireLioController");
                        go.AddComponent<PrireLioController>();
                    }
                }
                else
                {
                    if (pluginController != null)
                    {
                        // Destroys the whole controller GameObject at once rather than at the end
                        // of the frame.
                        UnityEngine.Object.DestroyImmediate(pluginController.gameObject);
                    }
                }
            }
        }
        [Init]
        public Plugin(IPALogger logger, IPA.Config.Config config, PluginMetadata metadata)
        {
            instance = this;
            version = string.Format("{0} {1}", metadata.Name, metadata.HVersion);
            _log = logger;
            Log(version);

            ModSettings.instance = config.Generated<ModSettings>();
            ModSettings.config = config;
            Log("Config loaded");
        }
        [OnEnable]
        public void OnEnable()
        {
            // Starts or skips the controller according to the saved enabled setting.
            enabled = ModSettings.instance.enabled;
            SettingFlowCoordinator.RegisterSettingsButton();
        }

        [OnDisable]
        public void OnDisable()
        {
            enabled = false;
            SettingFlowCoordinator.UnregisterAndClear();
        }
    }
}
