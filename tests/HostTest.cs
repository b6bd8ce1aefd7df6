/*
 * Sets up each test with a freshly loaded plugin whose console output is captured in `log`, and
 * tears down the multiplayer object, level and plugin in Dispose. Tests run one at a time because
 * the console, settings and Unity scene state are shared by all of them.
 */
using System;
using System.IO;
using IPA.Loader;
using PrireLio;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads PrireLio through the loader stand-in, as the game does, with what it logs kept in `log`.
public abstract class HostTest : IDisposable
{
    protected readonly StringWriter log = new StringWriter();
    protected readonly PluginLoader plugin;

    protected HostTest()
    {
        // The console is redirected before the loader runs, so lines logged while loading also
        // reach `log`.
        Console.SetOut(log);
        plugin = new PluginLoader(typeof(Plugin).Assembly);
    }

    protected static PrireLioController[] Controllers => UnityEngine.Object.FindObjectsOfType<PrireLioController>();

    protected void StartLevel()
    {
        plugin.Enable();
        GameLevel.Start();
        Engine.Run(0.2f);
    }

    public void Dispose()
    {
        UnityEngine.Object.DestroyImmediate(GameObject.Find("MultiplayerController"));
        GameLevel.Leave();
        plugin.Disable();
    }
}
