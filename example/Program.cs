// Does the host's part: loads and enables PrireLio as the game's loader does, opens its settings from the
// main menu, applies the arguments there, plays a level at each energy given, then leaves and disables it.
// Arguments: id=true|false flips a toggle, a bare action name clicks it, a number sets the energy.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BeatSaberMarkupLanguage;
using BeatSaberMarkupLanguage.MenuButtons;
using BeatSaberMarkupLanguage.ViewControllers;
using HMUI;
using IPA.Loader;
using IPA.Utilities;
using PrireLio;
using TMPro;
using UnityEngine;

static class Program
{
    /// <summary>
    /// Runs in order: enable, open the settings, apply the arguments, go back, play each energy,
    /// leave, disable; the three Report calls give snapshots to compare.
    /// </summary>
    static void Main(string[] args)
    {
        var plugin = new PluginLoader(typeof(PrireLioController).Assembly);
        plugin.Enable();
        Report();

        // First throws unless a PrireLio menu button is registered; the click must present a child
        // flow coordinator whose top view is a BSML automatic view, or the next lines fail.
        MenuButtons.instance.Buttons.First(b => b.Text == "PrireLio").OnClick();
        FlowCoordinator flow = BeatSaberUI.MainFlowCoordinator.childFlowCoordinator;
        var view = (BSMLAutomaticViewController)flow.topViewController;
        Console.WriteLine($"Settings screen \"{flow.title}\", back button: {flow.showBackButton}");
        PrintControls(view);
        var energies = new List<float>();
        foreach (string arg in args)
        {
            // Exactly one = sets a toggle, and bool.Parse takes only true or false; else an
            // invariant-culture number such as 0.25 becomes an energy; else the argument is a
            // control id to click, so a=b=c, with three parts and no number, is looked up as an
            // id.
            string[] pair = arg.Split('=');
            if (pair.Length == 2) view.ParserParams.Controls.First(c => c.Id == pair[0]).Set(bool.Parse(pair[1]));
            else if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float energy)) energies.Add(energy);
            else view.ParserParams.Controls.First(c => c.Id == arg).Click();
        }
        PrintControls(view);
        Report();
        flow.PressBack();
        Console.WriteLine($"Back in the main menu: {BeatSaberUI.MainFlowCoordinator.childFlowCoordinator == null}");

        // Start builds the panel and loads GameCore; Run(0.2f) then steps ceil(0.2 / (1/60)) = 12
        // frames.
        GameLevel.Start();
        Engine.Run(0.2f);
        Console.WriteLine($"Level started; bar skew {ReflectionUtil.GetField<float, ImageView>(GameLevel.Bar, "_skew")}");
        foreach (float energy in energies)
        {
            // Setting energy raises gameEnergyDidChangeEvent at once; one Step then runs Update
            // and moves coroutines on once.
            GameLevel.Counter.energy = energy;
            Engine.Step();
            TextMeshProUGUI[] texts = GameLevel.Panel.transform.GetComponentsInChildren<TextMeshProUGUI>();
            // The length check keeps Last from throwing when no texts are found.
            Console.WriteLine($"Energy {energy}: texts [{string.Join(" | ", texts.Select(t => t.text))}]"
                + (texts.Length == 0 ? "" : $", centre {texts.Last().color} {texts.Last().fontStyle}"));
            Console.WriteLine($"  next frame:  {Bar()}");
            Engine.Step();
            Console.WriteLine($"  next frame:  {Bar()}");
            // Run(0.6f) is 36 frames.
            Engine.Run(0.6f);
            Console.WriteLine($"  0.6 s later: {Bar()}");
        }
        GameLevel.Leave();
        plugin.Disable();
        Report();
    }

    static string Bar() => $"bar {GameLevel.Bar.color} {GameLevel.Bar.material.name}, panel at {GameLevel.Panel.transform.localPosition}";

    static void Report() => Console.WriteLine($"Menu buttons: [{string.Join(", ", MenuButtons.instance.Buttons.Select(b => b.Text))}], "
        + $"controllers: {UnityEngine.Object.FindObjectsOfType<PrireLioController>().Length}");

    static void PrintControls(BSMLAutomaticViewController view)
    {
        foreach (var control in view.ParserParams.Controls) Console.WriteLine($"  {control}");
    }
}
