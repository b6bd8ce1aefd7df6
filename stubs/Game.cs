// Stand-in for the game and its UI library (HMUI, and the game's own types in the global namespace): the
// energy panel and counter, the multiplayer state, views and flow coordinators, and the game's part of
// starting and leaving a level. Nothing is rendered.
using System;
using System.Linq;
using HMUI;
using IPA.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace HMUI
{
    public class ImageView : Image
    {
#pragma warning disable CS0414
        float _skew = 0.18f;
#pragma warning restore CS0414
    }

    public class CurvedTextMeshPro : TMPro.TextMeshProUGUI { }

    // Curvature only changes how the canvas is drawn.
    public class CurvedCanvasSettings : MonoBehaviour
    {
        public void SetRadius(float radius) { }
    }

    public class ViewController : MonoBehaviour
    {
        public enum AnimationType { In, Out }
        bool activatedBefore;
        protected virtual void DidActivate(bool firstActivation, bool addedToHierarchy, bool screenSystemEnabling) { }
        internal void Activate()
        {
            DidActivate(!activatedBefore, true, false);
            activatedBefore = true;
        }
    }

    public class FlowCoordinator : MonoBehaviour
    {
        bool activatedBefore;
        public string title { get; private set; }
        public bool showBackButton { get; set; }
        public ViewController topViewController { get; private set; }
        public FlowCoordinator childFlowCoordinator { get; internal set; }

        /// <summary>
        /// The animation type is ignored and the title is set at once, unlike the game, which
        /// animates the change.
        /// </summary>
        protected void SetTitle(string value, ViewController.AnimationType animationType) => title = value;
        /// <summary>
        /// Only the main view is kept; the other screens passed in are dropped, while the game
        /// shows them beside it.
        /// </summary>
        protected void ProvideInitialViewControllers(ViewController mainViewController, ViewController leftScreenViewController,
            ViewController rightScreenViewController, ViewController bottomScreenViewController, ViewController topScreenViewController) =>
            topViewController = mainViewController;
        protected virtual void DidActivate(bool firstActivation, bool addedToHierarchy, bool screenSystemEnabling) { }
        protected virtual void BackButtonWasPressed(ViewController topViewController) { }

        internal void Activate()
        {
            DidActivate(!activatedBefore, true, false);
            activatedBefore = true;
            topViewController?.Activate();
        }
        // The player presses the back button.
        public void PressBack() => BackButtonWasPressed(topViewController);
    }
}

public class MainFlowCoordinator : FlowCoordinator { }

public static class ColorExtensions
{
    public static Color ColorWithAlpha(this Color color, float alpha)
    {
        color.a = alpha;
        return color;
    }
}

public interface IGameEnergyCounter
{
    float energy { get; }
    event Action<float> gameEnergyDidChangeEvent;
}

public class GameEnergyCounter : MonoBehaviour, IGameEnergyCounter
{
    float _energy = 0.5f;
    public event Action<float> gameEnergyDidChangeEvent;
    public float energy
    {
        get => _energy;
        set
        {
            _energy = value;
            gameEnergyDidChangeEvent?.Invoke(value);
        }
    }
}

/// <summary>
/// Only holds the counter and bar; the game's panel also updates the bar when the energy changes.
/// </summary>
public class GameEnergyUIPanel : MonoBehaviour
{
#pragma warning disable CS0169
    IGameEnergyCounter _gameEnergyCounter;
    Image _energyBar;
#pragma warning restore CS0169
}

public class MultiplayerController : MonoBehaviour
{
    public enum State { None, Gameplay }
    public State state { get; set; }
}

// The game's part of a level, shared by the example and the tests.
public static class GameLevel
{
    public static GameObject Panel { get; private set; }
    public static GameEnergyCounter Counter { get; private set; }
    public static ImageView Bar { get; private set; }

    // Builds the energy panel with a skewed bar and a counter at 0.5, then switches to "GameCore".
    public static void Start()
    {
        Material noGlow = Resources.FindObjectsOfTypeAll<Material>().FirstOrDefault(m => m.name == "UINoGlow")
            ?? new Material(Shader.Find("UI/NoGlow")) { name = "UINoGlow" };
        Panel = new GameObject("EnergyPanel");
        var barObject = new GameObject("EnergyBar");
        barObject.transform.SetParent(Panel.transform);
        Bar = barObject.AddComponent<ImageView>();
        Bar.material = noGlow;
        Counter = Panel.AddComponent<GameEnergyCounter>();
        GameEnergyUIPanel ui = Panel.AddComponent<GameEnergyUIPanel>();
        ReflectionUtil.SetField<GameEnergyUIPanel, IGameEnergyCounter>(ui, "_gameEnergyCounter", Counter);
        ReflectionUtil.SetField<GameEnergyUIPanel, Image>(ui, "_energyBar", Bar);
        SceneManager.LoadScene("GameCore");
    }

    public static void Leave()
    {
        UnityEngine.Object.DestroyImmediate(Panel);
        SceneManager.LoadScene("MainMenu");
    }
}
