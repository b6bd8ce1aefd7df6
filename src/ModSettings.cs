/*
 * Holds the mod's user settings as virtual properties over private fields whose initializers give
 * the starting values. The Plugin constructor replaces instance with a wrapper generated from the
 * config and stores that config beside it, so other code reads every setting through instance.
 */
using IPA.Config;
using PrireLio;

class ModSettings
{
    /// <summary>
    /// Stays null until the Plugin constructor assigns it, so reading a setting before then throws.
    /// </summary>
    public static ModSettings instance { get; set; }
    public static IPA.Config.Config config { get; set; }

    /// <summary>
    /// The properties are virtual so the generated config wrapper can hook into them, loading,
    /// saving and recording changes.
    /// </summary>
    public virtual bool enabled { get => enable; set => enable = value; }
    public virtual bool showText { get => _showText; set => _showText = value; }
    public virtual bool coloredText { get => _coloredText; set => _coloredText = value; }
    public virtual bool coloredTextOnLowEnergy { get => _coloredTextOnLowEnergy; set => _coloredTextOnLowEnergy = value; }
    public virtual float textOffsetX { get => _textOffsetX; set => _textOffsetX = value; }
    public virtual float textOffsetY { get => _textOffsetY; set => _textOffsetY = value; }
    public virtual float textOffsetZ { get => _textOffsetZ; set => _textOffsetZ = value; }
    public virtual float textSize { get => _textSize; set => _textSize = value; }
    public virtual bool italicText { get => _italicText; set => _italicText = value; }
    public virtual bool noSkew { get => _noSkew; set => _noSkew = value; }

    bool enable = true;
    bool _showText = true;
    bool _coloredText = false;
    bool _coloredTextOnLowEnergy = true;
    float _textOffsetX = 0f;
    /// <summary>
    /// By default the text sits 1.2 units down on Y, with X and Z left at zero.
    /// </summary>
    float _textOffsetY = -1.2f;
    float _textOffsetZ = 0f;
    float _textSize = 10f;
    bool _italicText = false;
    bool _noSkew = true;
}
