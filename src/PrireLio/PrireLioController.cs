/*
 * Keeps one persistent instance that restyles the game's energy bar whenever the "GameCore" scene
 * becomes active. A scene-change handler starts a coroutine that waits for multiplayer gameplay if
 * a multiplayer controller exists, finds the energy panel and hooks its energy-change event. It
 * also optionally builds percentage text and removes skew, then sets _initialized. OnEnergyChanged
 * turns each energy value into shared state: bar color, full and low flags, glow material and
 * shake timing. Update reads that state every frame to shake the panel and blink the bar.
 */
using System;
using System.Linq;
using IPA.Utilities;
using System.Collections;
using TMPro;
using UnityEngine;
using HMUI;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Color = UnityEngine.Color;

namespace PrireLio
{
	public class PrireLioController : MonoBehaviour
	{
		// These methods are automatically called by Unity, you should remove any you aren't using.
		#region Monobehaviour Messages
		/// <summary>
		/// Only ever called once, mainly used to initialize variables.
		/// </summary>
		private void Awake()
		{
			// For this particular MonoBehaviour, we only want one instance to exist at any time, so store a reference to it in a static property
			//   and destroy any that are created while one already exists.
			if (instance != null)
			{
				Plugin.Log($"Instance of {this.GetType().Name} already exists, destroying.");
				// Only this component is destroyed, not its GameObject. The return keeps the
				// duplicate from claiming the static instance.
				GameObject.DestroyImmediate(this);
				return;
			}
			GameObject.DontDestroyOnLoad(this); // Don't destroy this object on scene changes
			instance = this;
			Plugin.Log($"{name}: Awake()");
		}

		/// <summary>
		/// Called when the script becomes enabled and active
		/// </summary>
		private void OnEnable()
		{
			// Removing the handler before adding it means repeated enables still leave exactly one
			// subscription.
			SceneManager.activeSceneChanged -= OnGameScene;
			SceneManager.activeSceneChanged += OnGameScene;
		}

		/// <summary>
		/// Called when the script becomes disabled or when it is being destroyed.
		/// </summary>
		private void OnDisable()
		{
			SceneManager.activeSceneChanged -= OnGameScene;
		}

		/// <summary>
		/// Called when the script is being destroyed.
		/// </summary>
		public void OnDestroy()
		{
			Plugin.Log($"{name}: OnDestroy()");
			instance = null; // This MonoBehaviour is being destroyed, so set the static instance property to null.
			// The energy counter outlives this component, so the handler is detached here to stop
			// calls into a destroyed object.
			if (_energyCounter != null) _energyCounter.gameEnergyDidChangeEvent -= OnEnergyChanged;

		}
		#endregion
		#region Energy Bar Controls
		private static PrireLioController _instance; public static PrireLioController instance { get => _instance; private set => _instance = value; }
		/// <summary>
		/// _inGameScene follows the active scene; _initialized stays false until the coroutine
		/// finishes, which keeps Update idle.
		/// </summary>
		private bool _inGameScene; private bool _initialized;
		private GameEnergyUIPanel _energyPanel;
		private IGameEnergyCounter _energyCounter;
		private Image _energyBar;
		/// <summary>
		/// Index 0 is the front text and 1 to 4 are black copies offset diagonally, which together
		/// form an outline.
		/// </summary>
		private TextMeshProUGUI[] _energyTexts = new TextMeshProUGUI[5];
		private Transform _panelTransform;
		private Vector3 _panelPosition;
		private bool _inContainer;

		/// <summary>
		/// When the panel's parent is named "Container", the shake strength is multiplied by 50.
		/// </summary>
		private static readonly float ShakeAmount = 0.1f;
		private static readonly float ShakeDuration = 0.5f;
		private float _prevEnergy;
		private bool _glowing;
		private Color _barColor;
		private bool _isFull;
		private bool _isLow;
		private float _shakeStrength;
		private float _shakeEndTime;

		private static Material _noGlowMaterial; private static Material _glowMaterial;
		/// <summary>
		/// Lazily copies the first loaded material named UINoGlow; if none exists yet the field
		/// stays null and the search repeats on the next access.
		/// </summary>
		private static Material NoGlowMaterial { get { if (_noGlowMaterial == null) { Material m = Resources.FindObjectsOfTypeAll<Material>().Where(x => x.name == "UINoGlow").FirstOrDefault(); if (m != null) { _noGlowMaterial = new Material(m); } } return _noGlowMaterial; } }
		private static Material GlowMaterial { get { if (_glowMaterial == null) { _glowMaterial = new Material(Shader.Find("UI/Default")); } return _glowMaterial; } }

		/// <summary>
		/// One wait object is shared by every yield in the coroutine.
		/// </summary>
		private static readonly IEnumerator WaitInterval = new WaitForSecondsRealtime(0.1f);
		private static readonly Shader ZeroAlphaShader = Shader.Find("TextMeshPro/Mobile/Distance Field Zero Alpha Write");
		private static readonly Shader DistanceFieldShader = Shader.Find("TextMeshPro/Mobile/Distance Field");
		/// <summary>
		/// Appended after the number by SetCharArray, so 73 renders as "73" followed by a smaller
		/// percent sign.
		/// </summary>
		private static readonly char[] PercentSuffix = " <size=75%>%".ToCharArray();
		/// <summary>
		/// While Time.time is before _shakeEndTime the panel jitters by a random point within
		/// radius _shakeStrength, otherwise it returns to its stored position. When low, time is
		/// scaled by 4 into a triangle wave, so each fade takes 0.25 s. At 1.3 s, 5.2 has an odd
		/// integer part, giving t = 0.8 and 20% of the bar's alpha.
		/// </summary>
		private void Update() { if (!_inGameScene || !_initialized || _energyPanel == null) { return; } float time = Time.time; if (time < _shakeEndTime) { _panelTransform.localPosition = _panelPosition + UnityEngine.Random.insideUnitSphere * _shakeStrength; } else { _panelTransform.localPosition = _panelPosition; } if (_isLow) { time *= 4f; float t = ((int)time % 2 == 0) ? time % 1f : 1f - (time % 1f); _energyBar.color = Color.Lerp(_barColor, _barColor.ColorWithAlpha(0f), t); if (ModSettings.instance.showText && (ModSettings.instance.coloredText || ModSettings.instance.coloredTextOnLowEnergy)) { _energyTexts[0].color = _energyBar.color; return; } } else if (_energyBar.color != _barColor) { _energyBar.color = _barColor; if (ModSettings.instance.showText && ModSettings.instance.coloredText && _energyTexts[0].color != _energyBar.color) { _energyTexts[0].color = _energyBar.color; } } }
		/// <summary>
		/// Leaving GameCore only clears _initialized; the coroutine checks _inGameScene only while
		/// waiting for multiplayer gameplay.
		/// </summary>
		private void OnGameScene(Scene _, Scene to) { _inGameScene = (to.name == "GameCore"); if (_inGameScene) { StartCoroutine(OnGameSceneCoroutine()); } else { _initialized = false; } }
		private IEnumerator OnGameSceneCoroutine()
		{
			Plugin.Log("OnGameSceneCoroutine");
			// A 0.1 s real-time pause lets the scene's objects appear before searching.
			yield return WaitInterval;
			MultiplayerController multiplayerController = null;
			GameObject multiplayerControllerGameObject = GameObject.Find("MultiplayerController");
			if (multiplayerControllerGameObject != null)
			{
				multiplayerController = multiplayerControllerGameObject.GetComponent<MultiplayerController>();
				if (multiplayerController == null)
				{
					Plugin.Log("MultiplayerController component not found in MultiplayerController GameObject");
					multiplayerController = GameObject.FindObjectsOfType<MultiplayerController>().FirstOrDefault();
				}
			}
			if (multiplayerController != null)
			{
				// Polls every 0.1 s until gameplay begins, and gives up if the scene is left
				// first.
				while (multiplayerController.state != MultiplayerController.State.Gameplay)
				{
					yield return WaitInterval;
					if (!_inGameScene)
					{
						yield break;
					}
				}
				Plugin.Log("Multiplayer Started");
			}
			GameObject energyPanelGameObject = GameObject.Find("EnergyPanel");
			if (energyPanelGameObject == null)
			{
				Plugin.Log("EnergyPanel GameObject not found");
			}
			else
			{
				_energyPanel = energyPanelGameObject.GetComponent<GameEnergyUIPanel>();
				if (_energyPanel == null)
				{
					Plugin.Log("GameEnergyUIPanel component not found in EnergyPanel GameObject");
				}
			}
			// Falls back to polling all loaded panels for an active, enabled one for up to 3
			// seconds of real time.
			float assumeEnergyPanelGameObjectNotFoundAfter = Time.realtimeSinceStartup + 3;
			while (_energyPanel == null && Time.realtimeSinceStartup < assumeEnergyPanelGameObjectNotFoundAfter)
			{
				_energyPanel = Resources.FindObjectsOfTypeAll<GameEnergyUIPanel>().FirstOrDefault(x => x.isActiveAndEnabled);
				yield return WaitInterval;
			}
			if (_energyPanel == null)
			{
				Plugin.Log("GameEnergyUIPanel component not found");
				yield break;
			}
			// The counter and bar image are private fields read by reflection, so these names must
			// match the game's fields exactly.
			_energyCounter = ReflectionUtil.GetField<IGameEnergyCounter, GameEnergyUIPanel>(_energyPanel, "_gameEnergyCounter");
			// Unsubscribing first stops a second GameCore visit from adding the handler twice.
			_energyCounter.gameEnergyDidChangeEvent -= OnEnergyChanged;
			_energyCounter.gameEnergyDidChangeEvent += OnEnergyChanged;
			_energyBar = ReflectionUtil.GetField<Image, GameEnergyUIPanel>(_energyPanel, "_energyBar");
			_panelTransform = _energyPanel.transform;
			_panelPosition = _panelTransform.localPosition;
			GameObject panelParent = _energyPanel.gameObject.transform.parent?.gameObject;
			_inContainer = panelParent != null && panelParent.name == "Container";
			if (ModSettings.instance.showText)
			{
				// Layer 5 is Unity's UI layer. The canvas stays disabled while the texts are built
				// and is enabled afterwards.
				GameObject containerGO = new GameObject { layer = 5 };
				containerGO.transform.SetParent(_panelTransform, false);
				Canvas canvas = containerGO.AddComponent<Canvas>();
				canvas.renderMode = RenderMode.WorldSpace;
				canvas.enabled = false;
				containerGO.AddComponent<CurvedCanvasSettings>().SetRadius(0f);
				// Counting down creates the black copies before index 0, so the front text is the
				// last sibling and draws on top.
				for (int i = _energyTexts.Length - 1; i >= 0; i--)
				{
					_energyTexts[i] = CreateText(canvas.transform as RectTransform, "", new Vector2(0.5f, 0.5f), new Vector2(1f, 1f));
					_energyTexts[i].alignment = TextAlignmentOptions.Center;
					_energyTexts[i].color = Color.black;
					_energyTexts[i].fontSize = ModSettings.instance.textSize;
					_energyTexts[i].fontStyle = ModSettings.instance.italicText ? FontStyles.Italic : FontStyles.Normal;
					_energyTexts[i].transform.localPosition += new Vector3(ModSettings.instance.textOffsetX, ModSettings.instance.textOffsetY, ModSettings.instance.textOffsetZ);
					switch (i)
					{
						case 0:
							_energyTexts[i].color = Color.white;
							break;
						case 1:
							// Each copy moves 0.3 units diagonally: 1 up-left, 2 up-right, 3
							// down-left, 4 down-right.
							_energyTexts[i].transform.localPosition += Vector3.left * 0.3f + Vector3.up * 0.3f;
							break;
						case 2:
							_energyTexts[i].transform.localPosition += -Vector3.left * 0.3f + Vector3.up * 0.3f;
							break;
						case 3:
							_energyTexts[i].transform.localPosition += Vector3.left * 0.3f - Vector3.up * 0.3f;
							break;
						case 4:
							_energyTexts[i].transform.localPosition += -Vector3.left * 0.3f - Vector3.up * 0.3f;
							break;
					}
				}
				canvas.enabled = true;
			}
			if (ModSettings.instance.noSkew)
			{
				foreach (ImageView o in _energyPanel.GetComponentsInChildren<ImageView>())
				{
					// After skew is zeroed, toggling enabled makes the image refresh with the new
					// value.
					ReflectionUtil.SetField<ImageView, float>(o, "_skew", 0f);
					o.enabled = false;
					o.enabled = true;
				}
			}
			// Starting from 0 means the first call never counts as a drop, so no shake plays on
			// entry.
			_prevEnergy = 0f;
			OnEnergyChanged(_energyCounter.energy);
			Plugin.Log("Initialized");
			_initialized = true;
		}

		/// <summary>
		/// Full energy is cyan. From 1 down to 0.5 the color blends green to yellow, so 0.75 is
		/// halfway. From 0.5 down to 0.1 it blends yellow to red, so 0.3 is halfway. Below 0.1 it
		/// is red.
		/// </summary>
		private Color GetEnergyColor(float energy) { Color result; if (energy == 1f) result = Color.cyan; else if (energy >= 0.5) result = Color.Lerp(Color.green, Color.yellow, Mathf.InverseLerp(1f, 0.5f, energy)); else if (energy >= 0.1) result = Color.Lerp(Color.yellow, Color.red, Mathf.InverseLerp(0.5f, 0.1f, energy)); else result = Color.red; return result; }

		private TextMeshProUGUI CreateText(RectTransform parent, string text, Vector2 anchoredPosition, Vector2 sizeDelta)
		{
			GameObject containerGO = new GameObject("EnergyBarText");
			containerGO.layer = 5;
			// The object stays inactive while its text and rect are configured and is activated
			// just before returning.
			containerGO.SetActive(false);

			var textObject = containerGO.AddComponent<CurvedTextMeshPro>();
			textObject.rectTransform.SetParent(parent, false);
			textObject.text = text;
			textObject.fontSize = 8;
			textObject.color = Color.white;
			textObject.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			textObject.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			textObject.rectTransform.sizeDelta = sizeDelta;
			textObject.rectTransform.anchoredPosition = anchoredPosition;
			containerGO.SetActive(true);
			return textObject;
		}

		/// <summary>
		/// A drop below the last value starts a shake, and energy at or below 0.3 counts as low.
		/// Text shows the rounded percent, so 0.456 gives 46. Full or low energy means glow: the
		/// bar's material is swapped only when glow state changes, tracked by _glowing, and alpha
		/// drops to 0.8. The front text's shader switches between the distance-field and zero-alpha
		/// variants according to the colored-text settings.
		/// </summary>
		private void OnEnergyChanged(float energy) { if (energy < _prevEnergy) { Shake(ShakeDuration, _inContainer ? ShakeAmount * 50 : ShakeAmount); } _barColor = GetEnergyColor(energy); _isFull = energy == 1; _isLow = energy <= 0.3f; if (ModSettings.instance.showText) { for (int i = 0; i < _energyTexts.Length; i++) { uint percent = (uint)Mathf.RoundToInt(energy * 100f); _energyTexts[i].SetCharArray(percent, PercentSuffix); } if (ModSettings.instance.coloredText) { if (_energyTexts[0].color != _barColor) { _energyTexts[0].color = _barColor; } } else if (_energyTexts[0].color != Color.white) { _energyTexts[0].color = Color.white; } } bool glow = _isFull || _isLow; if (glow) { if (!_glowing) { _energyBar.material = GlowMaterial; } _barColor = _barColor.ColorWithAlpha(0.8f); if (ModSettings.instance.showText) { if (ModSettings.instance.coloredText || (ModSettings.instance.coloredTextOnLowEnergy && _isLow)) { if (_energyTexts[0].fontMaterial.shader != DistanceFieldShader) { _energyTexts[0].fontMaterial.shader = DistanceFieldShader; } _energyTexts[0].color = _barColor; } else if (ModSettings.instance.coloredTextOnLowEnergy && _isFull && _energyTexts[0].fontMaterial.shader != DistanceFieldShader) { _energyTexts[0].fontMaterial.shader = ZeroAlphaShader; } }  } else { if (_glowing) { _energyBar.material = NoGlowMaterial; } if (ModSettings.instance.showText) { if (ModSettings.instance.coloredText || ModSettings.instance.coloredTextOnLowEnergy) { _energyTexts[0].fontMaterial.shader = ZeroAlphaShader; } } } _glowing = glow; _prevEnergy = energy; }
		/// <summary>
		/// Stores strength and an end time half a second ahead; Update jitters the panel until that
		/// time passes.
		/// </summary>
		private void Shake(float duration, float strength) { _shakeStrength = strength; _shakeEndTime = Time.time + ShakeDuration; }
		#endregion
	}
}
