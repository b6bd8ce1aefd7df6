/*
 * Backs the BSML settings layout. Each UIValue property reads and writes a field on the shared
 * ModSettings instance, so menu changes go straight into those settings. The enabled toggle also
 * copies its value into Plugin.enabled. The reset action writes a fixed set of defaults and then
 * emits a "cancel" event through the parser parameters. The remaining actions pass web addresses
 * to Process.Start.
 */
using BeatSaberMarkupLanguage.Attributes;
using BeatSaberMarkupLanguage.ViewControllers;
using System.Diagnostics;

namespace PrireLio
{
    [ViewDefinition("PrireLio.Settings.Setting.bsml")]
    class SettingViewController : BSMLAutomaticViewController
    {
        /// <summary>
        /// Filled in by BSML when the layout is parsed; readonly only stops assignment from C#
        /// code.
        /// </summary>
        [UIParams]
        private readonly BeatSaberMarkupLanguage.Parser.BSMLParserParams parserParams;

        [UIValue("enabled")]
        protected bool BsmlEnabled
        {
            get => ModSettings.instance.enabled;
            // Writes both places so Plugin.enabled stays in step with the stored setting.
            set
            {
                ModSettings.instance.enabled = value;
                Plugin.enabled = value;
            }
        }


        #region FanboxLink
        /// <summary>
        /// A static initializer reads Plugin.version once, when this class is first used.
        /// </summary>
        [UIValue("version")]
        internal static string Version = Plugin.version;


        /// <summary>
        /// This property and the four after it are plain pass-throughs to ModSettings with no other
        /// side effects.
        /// </summary>
        [UIValue("showText")]
        public bool showText
        {
            get => ModSettings.instance.showText;
            set
            {
                ModSettings.instance.showText = value;
            }
        }


        [UIValue("coloredText")]
        public bool coloredText
        {
            get => ModSettings.instance.coloredText;
            set
            {
                ModSettings.instance.coloredText = value;
            }
        }


        [UIValue("italicText")]
        public bool italicText
        {
            get => ModSettings.instance.italicText;
            set
            {
                ModSettings.instance.italicText = value;
            }
        }


        [UIValue("coloredTextOnLowEnergy")]
        public bool coloredTextOnLowEnergy
        {
            get => ModSettings.instance.coloredTextOnLowEnergy;
            set
            {
                ModSettings.instance.coloredTextOnLowEnergy = value;
            }
        }


        [UIValue("noSkew")]
        public bool noSkew
        {
            get => ModSettings.instance.noSkew;
            set
            {
                ModSettings.instance.noSkew = value;
            }
        }




        [UIAction("OnResetClick")]
        private void OnResetClick()
        {
            // Defaults are enabled, showText, coloredTextOnLowEnergy and noSkew on, and
            // coloredText and italicText off. Plugin.enabled is set as well, matching what the
            // BsmlEnabled setter does.
            ModSettings.instance.enabled = true;
            Plugin.enabled = true;
            ModSettings.instance.showText = true;
            ModSettings.instance.coloredText = false;
            ModSettings.instance.coloredTextOnLowEnergy = true;
            ModSettings.instance.italicText = false;
            ModSettings.instance.noSkew = true;
            if (isActiveAndEnabled || !(this.parserParams is null))
            {
                // The fields were changed directly, not through the bound controls. The controls
                // therefore still show the old values, and this event is raised for the layout to
                // respond to.
                parserParams.EmitEvent("cancel");
            }
        }


        [UIAction("OnFanboxLinkClick")]
        private void OnFanboxLinkClick()
        {
            // This and the link actions below do nothing except hand an address to Process.Start.
            Process.Start("https://support-page.example/");
        }


        [UIAction("OnModsLinkClick")]
        private void OnModsLinkClick()
        {
            Process.Start("https://support-page.example/posts/1804299");
        }

        [UIAction("OnPatreonLinkClick")]
        private void OnPatreonLinkClick()
        {
            Process.Start("https://membership.example/creator/");
        }


        [UIAction("OnTwitterLinkClick")]
        private void OnTwitterLinkClick()
        {
            Process.Start("https://social.example/creator");
        }


        [UIAction("OnYouTubeLinkClick")]
        private void OnYouTubeLinkClick()
        {
            Process.Start("https://video.example/creator");
        }

        #endregion
    }
}
