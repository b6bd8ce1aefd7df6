using IPA.Config;
using PrireLio;

class ModSettings
{
    public static ModSettings instance { get; set; }
    public static IPA.Config.Config config { get; set; }

    /// <summary>
    /// The property is virtual so the generated config wrapper can hook into it and record changes;
    /// the other members are not.
    /// </summary>
    public virtual bool enabled { get => enable; set => enable = value; }
    public bool showText { get => _showText; set => _showText = value; }
    public bool coloredText { get => _coloredText; set => _coloredText = value; }
    public bool coloredTextOnLowEnergy { get => _coloredTextOnLowEnergy; set => _coloredTextOnLowEnergy = value; }
    public float textOffsetX { get => _textOffsetX; set => _textOffsetX = value; }
    public float textOffsetY { get => _textOffsetY; set => _textOffsetY = value; }
    public float textOffsetZ { get => _textOffsetZ; set => _textOffsetZ = value; }
    public float textSize { get => _textSize; set => _textSize = value; }
    public bool italicText { get => _italicText; set => _italicText = value; }
    public bool noSkew { get => _noSkew; set => _noSkew = value; }

    /// <summary>
    /// These initial values act as defaults when the config holds no saved entry, for example text
    /// placed 1.2 below its anchor at size 10.
    /// </summary>
    bool enable = true;
    bool _showText = true;
    bool _coloredText = false;
    bool _coloredTextOnLowEnergy = true;
    float _textOffsetX = 0f;
    float _textOffsetY = -1.2f;
    float _textOffsetZ = 0f;
    float _textSize = 10f;
    bool _italicText = false;
    bool _noSkew = true;
}
