/*
 * Opens the settings screen through the PrireLio menu button and checks its values, its toggles
 * and its reset. Each toggle change is written straight into ModSettings, and the enabled toggle
 * also adds or removes the controller.
 */
using System.Linq;
using BeatSaberMarkupLanguage;
using BeatSaberMarkupLanguage.MenuButtons;
using BeatSaberMarkupLanguage.ViewControllers;
using HMUI;
using Xunit;

public class SettingsTests : HostTest
{
    /// <summary>
    /// The plugin must be enabled so the menu button exists before Open is called.
    /// </summary>
    public SettingsTests() { plugin.Enable(); }

    /// <summary>
    /// Clicking the button presents the settings flow coordinator as the main coordinator's child,
    /// and its top view holds the controls.
    /// </summary>
    static (FlowCoordinator, BSMLAutomaticViewController) Open()
    {
        MenuButtons.instance.Buttons.Single(b => b.Text == "PrireLio").OnClick();
        FlowCoordinator flow = BeatSaberUI.MainFlowCoordinator.childFlowCoordinator;
        return (flow, (BSMLAutomaticViewController)flow.topViewController);
    }
    /// <summary>
    /// Controls are looked up by Id, and Single throws if an Id is missing or used twice.
    /// </summary>
    static object Value(BSMLAutomaticViewController view, string id) => view.ParserParams.Controls.Single(c => c.Id == id).Value;
    static void Set(BSMLAutomaticViewController view, string id, bool value) => view.ParserParams.Controls.Single(c => c.Id == id).Set(value);

    [Fact]
    public void MenuButtonPresentsSettingsAndBackReturnsToMenu()
    {
        var (flow, view) = Open();
        Assert.Equal("PrireLio", flow.title);
        Assert.True(flow.showBackButton);
        Assert.Equal("PrireLio 1.0.0", Value(view, "version"));
        Assert.Equal(true, Value(view, "noSkew"));
        Assert.Equal(false, Value(view, "italicText"));
        flow.PressBack();
        Assert.Null(BeatSaberUI.MainFlowCoordinator.childFlowCoordinator);
        var (flowAgain, viewAgain) = Open();
        // Opening again returns the same coordinator and view, so both are kept after Back.
        Assert.Same(flow, flowAgain);
        Assert.Same(view, viewAgain);
        flowAgain.PressBack();
    }

    [Fact]
    public void TogglesWriteSettingsAndResetRestoresDefaults()
    {
        var (flow, view) = Open();
        Set(view, "showText", false);
        Set(view, "coloredText", true);
        Assert.False(ModSettings.instance.showText);
        Assert.True(ModSettings.instance.coloredText);
        Set(view, "enabled", false);
        Assert.Empty(Controllers);
        Set(view, "enabled", true);
        Assert.Single(Controllers);
        Set(view, "enabled", false);
        // Reset turns enabled back on, which recreates the controller, and the view shows the
        // default values again.
        view.ParserParams.Controls.Single(c => c.Id == "OnResetClick").Click();
        Assert.Single(Controllers);
        Assert.Equal(true, Value(view, "enabled"));
        Assert.True(ModSettings.instance.showText);
        Assert.False(ModSettings.instance.coloredText);
        Assert.Equal(true, Value(view, "showText"));
        Assert.Equal(false, Value(view, "coloredText"));
        flow.PressBack();
    }
}
