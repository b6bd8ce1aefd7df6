/*
 * Checks what loading, enabling and disabling the plugin produce: log lines, default settings,
 * controllers and the menu button, plus the text helper that writes a number followed by a suffix.
 */
using System.Linq;
using BeatSaberMarkupLanguage.MenuButtons;
using TMPro;
using UnityEngine;
using Xunit;

public class LoadTests : HostTest
{
    static string[] Buttons => MenuButtons.instance.Buttons.Select(b => b.Text).ToArray();

    [Fact]
    public void LoadLogsVersionAndInstallsDefaultSettings()
    {
        // The base constructor has already loaded the plugin, so these lines are logged before the
        // test body runs.
        Assert.Contains("PrireLio 1.0.0", log.ToString());
        Assert.Contains("Config loaded", log.ToString());
        Assert.True(ModSettings.instance.enabled && ModSettings.instance.showText && ModSettings.instance.noSkew);
    }

    [Fact]
    public void EnableMakesOneControllerAndButtonAndDisableRemovesBoth()
    {
        plugin.Enable();
        // A second Enable must not create a second controller or button.
        plugin.Enable();
        Assert.Single(Controllers);
        Assert.Equal(new[] { "PrireLio" }, Buttons);
        plugin.Disable();
        Assert.Empty(Controllers);
        Assert.Empty(Buttons);
    }

    [Fact]
    public void EnableWithSettingOffRegistersOnlyTheButton()
    {
        // With the setting off, the button is still registered, so the settings stay reachable.
        ModSettings.instance.enabled = false;
        plugin.Enable();
        Assert.Empty(Controllers);
        Assert.Equal(new[] { "PrireLio" }, Buttons);
    }

    [Fact]
    public void SetCharArrayWritesNumberThenSuffixFromAnEmptyBuffer()
    {
        TextMeshProUGUI text = new GameObject().AddComponent<TextMeshProUGUI>();
        text.SetCharArray(42u, "%".ToCharArray());
        Assert.Equal("42%", text.text);
        // Zero is written as the digit 0 and not as an empty string.
        text.SetCharArray(0u, "%".ToCharArray());
        Assert.Equal("0%", text.text);
    }
}
