/*
 * Starts levels, writes energy values straight into the game's counter, advances frames, and
 * checks the panel's text, bar colour, material, position and skew. The tests also check how
 * settings and scene changes steer the panel's setup.
 */
using System;
using System.Linq;
using HMUI;
using IPA.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : HostTest
{
    /// <summary>
    /// With text shown there are five copies: four black outlines and the white centre text.
    /// </summary>
    static TextMeshProUGUI[] Texts => GameLevel.Panel.transform.GetComponentsInChildren<TextMeshProUGUI>();
    // The centre text is built last.
    static TextMeshProUGUI Centre => Texts.Last();
    static ImageView Bar => GameLevel.Bar;
    static Vector3 PanelPosition => GameLevel.Panel.transform.localPosition;
    /// <summary>
    /// Rounds each channel to three places, so that colours reached by different arithmetic still
    /// compare equal.
    /// </summary>
    static (double, double, double) Rgb(Color c) => (Math.Round(c.r, 3), Math.Round(c.g, 3), Math.Round(c.b, 3));

    static void SetEnergy(float energy)
    {
        GameLevel.Counter.energy = energy;
        // One frame lets the controller read the new energy and update the panel.
        Engine.Step();
    }

    [Fact]
    public void LevelStartShowsEnergyInOutlinedTextAndClearsSkew()
    {
        StartLevel();
        Assert.Equal(5, Texts.Length);
        Assert.All(Texts, t => Assert.Equal("50 <size=75%>%", t.text));
        Assert.Equal(Color.white, Centre.color);
        Assert.Equal(4, Texts.Count(t => t.color == Color.black));
        Assert.Equal(new Vector3(0f, -1.2f, 0f), Centre.transform.localPosition);
        // `_skew` is private, so it is read by reflection; with the default noSkew setting it is
        // zero.
        Assert.Equal(0f, ReflectionUtil.GetField<float, ImageView>(Bar, "_skew"));
        Assert.Equal(Color.yellow, Bar.color);
    }

    [Fact]
    public void EnergySetsBarColourAndGlow()
    {
        StartLevel();
        SetEnergy(1f);
        Assert.Equal("100 <size=75%>%", Centre.text);
        // Full energy gives cyan at 0.8 alpha on the glowing UI/Default material. At 0.75 the bar
        // sits halfway between green and yellow on UINoGlow, and at 0.3 it is halfway between
        // yellow and red with glow again.
        Assert.Equal(Color.cyan.ColorWithAlpha(0.8f), Bar.color);
        Assert.Equal("UI/Default", Bar.material.name);
        SetEnergy(0.75f);
        Assert.Equal("75 <size=75%>%", Centre.text);
        Assert.Equal(Color.Lerp(Color.green, Color.yellow, 0.5f), Bar.color);
        Assert.Equal("UINoGlow", Bar.material.name);
        SetEnergy(0.3f);
        Assert.Equal(Rgb(Color.Lerp(Color.yellow, Color.red, 0.5f)), Rgb(Bar.color));
        Assert.Equal("UI/Default", Bar.material.name);
        SetEnergy(0.05f);
        Assert.Equal(Rgb(Color.red), Rgb(Bar.color));
    }

    [Fact]
    public void DropShakesPanelForHalfASecond()
    {
        StartLevel();
        Vector3 home = PanelPosition;
        // Rising from the starting 50% to 60% must not shake; only the following drop to 40% does.
        SetEnergy(0.6f);
        Assert.Equal(home, PanelPosition);
        SetEnergy(0.4f);
        Assert.NotEqual(home, PanelPosition);
        // After half a second of frames the panel must be back at its starting position.
        Engine.Run(0.5f);
        Assert.Equal(home, PanelPosition);
    }

    [Fact]
    public void LowEnergyFlashesAndRecovers()
    {
        StartLevel();
        SetEnergy(0.2f);
        // At 20% the bar alpha changes from frame to frame, and the centre text takes the bar's
        // colour.
        float alpha = Bar.color.a;
        Engine.Step();
        Assert.NotEqual(alpha, Bar.color.a);
        Assert.Equal(Bar.color, Centre.color);
        // Going back above the low range restores full alpha and white text.
        SetEnergy(0.6f);
        Assert.Equal(1f, Bar.color.a);
        Assert.Equal(Color.white, Centre.color);
    }

    [Fact]
    public void TextColourFollowsSettings()
    {
        ModSettings.instance.coloredText = true;
        StartLevel();
        SetEnergy(0.75f);
        Assert.Equal(Bar.color, Centre.color);
        // The settings change in the middle of the level, so these asserts show they are read
        // while it runs and not only at start.
        ModSettings.instance.coloredText = false;
        ModSettings.instance.coloredTextOnLowEnergy = false;
        SetEnergy(0.2f);
        Assert.Equal(Color.white, Centre.color);
    }

    [Fact]
    public void SettingsShapeTheNextLevel()
    {
        // With text off no text objects are built, yet the bar is still coloured.
        ModSettings.instance.showText = false;
        StartLevel();
        Assert.Empty(Texts);
        Assert.Equal(Color.yellow, Bar.color);
        // Leaving and starting again makes setup read the changed settings, which now give italic
        // text and a nonzero skew.
        GameLevel.Leave();
        ModSettings.instance.showText = true;
        ModSettings.instance.italicText = true;
        ModSettings.instance.noSkew = false;
        StartLevel();
        Assert.All(Texts, t => Assert.Equal(FontStyles.Italic, t.fontStyle));
        Assert.NotEqual(0f, ReflectionUtil.GetField<float, ImageView>(Bar, "_skew"));
    }

    [Fact]
    public void MultiplayerSetupWaitsForGameplayAndStopsWhenLeft()
    {
        // The object name matches the one Dispose destroys. While this controller exists, setup
        // waits and builds nothing until its state is Gameplay and GameCore is loaded.
        MultiplayerController multiplayer = new GameObject("MultiplayerController").AddComponent<MultiplayerController>();
        StartLevel();
        Engine.Run(0.5f);
        Assert.Empty(Texts);
        SceneManager.LoadScene("MainMenu");
        multiplayer.state = MultiplayerController.State.Gameplay;
        Engine.Run(0.5f);
        Assert.Empty(Texts);
        SceneManager.LoadScene("GameCore");
        Engine.Run(0.2f);
        Assert.Equal(5, Texts.Length);
    }

    [Fact]
    public void LeavingGameCoreStopsFrameWork()
    {
        StartLevel();
        Vector3 home = PanelPosition;
        SceneManager.LoadScene("MainMenu");
        // After MainMenu is loaded, a low energy value must neither shake the panel nor change the
        // bar.
        GameLevel.Counter.energy = 0.2f;
        Color bar = Bar.color;
        Engine.Run(0.2f);
        Assert.Equal(home, PanelPosition);
        Assert.Equal(bar, Bar.color);
    }

    [Fact]
    public void PanelIsSearchedForElseSetupGivesUpAfterThreeSeconds()
    {
        plugin.Enable();
        GameLevel.Start();
        // Renaming the panel shows that setup searches for it and finds it anyway.
        GameLevel.Panel.name = "RenamedPanel";
        Engine.Run(0.3f);
        Assert.Equal(5, Texts.Length);
        GameLevel.Leave();
        // Loading GameCore with no level gives setup nothing to find, so after three seconds it
        // gives up and logs both messages.
        SceneManager.LoadScene("GameCore");
        Engine.Run(3.5f);
        Assert.Contains("EnergyPanel GameObject not found", log.ToString());
        // Carriage returns are removed so the check ends on a plain line feed.
        Assert.Contains("GameEnergyUIPanel component not found\n", log.ToString().Replace("\r", ""));
    }
}
