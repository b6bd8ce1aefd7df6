/*
 * Adds a main-menu button that opens this plugin's settings screen. RegisterSettingsButton builds
 * the button once and adds it to the shared menu-button list. The button's callback creates the
 * coordinator only when none is held, then presents it over the main flow coordinator. Static
 * fields keep the button, coordinator and view across presentations, so they are reused rather
 * than rebuilt.
 */
using BeatSaberMarkupLanguage;
using BeatSaberMarkupLanguage.MenuButtons;
using HMUI;

namespace PrireLio
{
    class SettingFlowCoordinator : FlowCoordinator
    {
        #region Setup
        protected static MenuButton SettingsMenuButton = null;

        protected static SettingFlowCoordinator FlowInstance = null;
        protected static SettingViewController SettingsView;

        /// <summary>
        /// Guards against adding the same button twice and against removing one that was never
        /// added.
        /// </summary>
        internal static bool IsRegistered { get; private set; }

        static internal void RegisterSettingsButton()
        {
            if (!IsRegistered)
            {
                if (SettingsMenuButton is null)
                {
                    // Built only on the first registration, so a later register or unregister
                    // always passes this same object.
                    SettingsMenuButton = new MenuButton(Plugin.MenuName, "https://membership.example/creator/", OpenSettingsFromButton);
                }
                MenuButtons.instance.RegisterButton(SettingsMenuButton);
                IsRegistered = true;
            }
        }

        /// <summary>
        /// Removes the button from the menu list. SettingsMenuButton is kept, so a later
        /// RegisterSettingsButton adds the same object back.
        /// </summary>
        static internal void UnregisterAndClear()
        {
            if (IsRegistered)
            {
                MenuButtons.instance.UnregisterButton(SettingsMenuButton);
                IsRegistered = false;
            }
        }

        /// <summary>
        /// Same steps as UnregisterAndClear: the button is removed only while registered, and the
        /// object is kept.
        /// </summary>
        static internal void UnregisterClearRegistered()
        {
            if (IsRegistered)
            {
                MenuButtons.instance.UnregisterButton(SettingsMenuButton);
                IsRegistered = false;
            }
        }

        internal static void OpenSettingsFromButton()
        {
            // FlowCoordinator is a Unity object, so this check is also true after the coordinator
            // is destroyed, and a new one is created then.
            if (FlowInstance == null)
            {
                FlowInstance = BeatSaberUI.CreateFlowCoordinator<SettingFlowCoordinator>();
            }
            BeatSaberUI.PresentFlowCoordinator(BeatSaberUI.MainFlowCoordinator, FlowInstance);
        }
        #endregion


        protected override void BackButtonWasPressed(ViewController topViewController)
        {
            // Dismisses from the main flow coordinator, the same parent that
            // OpenSettingsFromButton presents it on.
            BeatSaberUI.DismissFlowCoordinator(BeatSaberUI.MainFlowCoordinator, this);
        }



        protected override void DidActivate(bool firstActivation, bool addedToHierarchy, bool screenSystemEnabling)
        {
            // Setup runs only on a coordinator's first activation. Later presentations keep the
            // title, back button and view already provided.
            if (firstActivation)
            {
                SetTitle(Plugin.MenuName, ViewController.AnimationType.In);
                showBackButton = true;
                // SettingsView is static, so a recreated coordinator reuses the existing view
                // controller.
                if (SettingsView == null)
                {
                    SettingsView = BeatSaberUI.CreateViewController<SettingViewController>();
                }
                ProvideInitialViewControllers(SettingsView, null, null, null, null);
            }
        }
    }
}
