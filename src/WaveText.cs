/*
 * Scrolls a single-line TextMeshPro text across its canvas and animates each character with
 * per-letter waves, an optional shear warp and rainbow colours. Awake sets up the text and
 * optionally loads it from a file. RebuildLayoutIfNeeded regenerates the TMP mesh only when the
 * text string changes, copies its vertices as a baseline and sizes the RectTransform to the text
 * width. Update moves the anchored position and wraps it around the canvas edges.
 * AnimateCharacters then rewrites every visible glyph quad from that baseline, so offsets never
 * accumulate between frames.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Vlni a scrolluje TMP text po RectTransform ploche - kazde pismeno se odchyluje/vlni
/// svym vlastnim fazovym posunem, volitelne s duhovymi barvami.
///
/// Nastaveni:
/// - Text komponenta jako kazdy jiny TMP text v demu; NE ContentSizeFitter
/// - Pokud je na objektu i EntranceEffect, musi mit Position Control = VerticalOnly nebo None.
/// </summary>
[RequireComponent(typeof(TMP_Text))]
public class WaveText : MonoBehaviour
{
    /// <summary>
    /// Chooses what feeds the hue key in AnimateCharacters; it only matters when rainbow is on.
    /// </summary>
    public enum HueAxis
    {
        PerCharacterIndex,   // classic rainbow across the sentence
        PerVerticalOffset    // color follows the vertical offset of the letter
    }

    /// <summary>
    /// Read only in Awake; the file path is relative to StreamingAssets and replaces whatever text
    /// the component had.
    /// </summary>
    [Header("Zdroj textu")]
    [SerializeField]
    private bool loadFromFile;
    [SerializeField]
    private string textFilePath = "text/scrolltext.txt";

    [Header("Svisly pohyb pismen")]
    [SerializeField]
    private DemoEasing.WaveMode verticalMode;
    [SerializeField]
    private float amplitude = 8f;
    [SerializeField]
    private float frequency = 2f;
    /// <summary>
    /// Multiplied by the character index to give each letter its own phase; with 0.35, letter 0
    /// gets 0 and letter 10 gets 3.5. The horizontal wiggle uses the same value.
    /// </summary>
    [SerializeField]
    private float phasePerChar = 0.35f;

    [Header("Vodorovne vlneni pismen")]
    [SerializeField]
    private bool horizontalWiggle;
    /// <summary>
    /// The wiggle always uses sine mode, whatever verticalMode is set to.
    /// </summary>
    [SerializeField]
    private float wiggleAmplitude = 4f;
    [SerializeField]
    private float wiggleFrequency = 1.5f;

    [Header("Self-wave (kazde pismeno se vlni/krouti samo uvnitr sebe - 'zelly' efekt)")]
    [Tooltip("Navic k celkovemu pohybu pismene se horni a dolni hrana pismene vychyluji opacne (strih) - vypada to, jako by se kazde pismeno samo vlnilo/kroutilo.")]
    [SerializeField]
    private bool selfWarp;
    /// <summary>
    /// Top-edge vertices move by the full amount and bottom-edge vertices by 0.6 of it in opposite
    /// phase, shearing the glyph.
    /// </summary>
    [SerializeField]
    private float selfWarpAmplitude = 3f;
    [SerializeField]
    private float selfWarpFrequency = 4f;

    [Header("Scrollovani (vodorovny pohyb celeho textu)")]
    [SerializeField]
    private bool scrollHorizontally = true;
    /// <summary>
    /// The sign picks the direction: negative scrolls left and the text re-enters at the right
    /// edge. Zero stops both movement and wrapping.
    /// </summary>
    [SerializeField]
    private float scrollSpeed = -200f;
    [Tooltip("Pouzije se jen kdyz se nenajde zadny Canvas nad timto objektem.")]
    [SerializeField]
    private float fallbackCanvasHalfWidth = 960f;

    [Header("Vykon")]
    [Tooltip("Kolik pixelu navic za viditelnou hranou Canvasu se jeste animuje (aby pismena na kraji nezmizela/nenaskocila trhane). Vetsi = presnejsi, ale drazsi.")]
    [SerializeField]
    private float cullMargin = 100f;

    [Header("Barvy (duha)")]
    [SerializeField]
    private bool rainbow = true;
    [SerializeField]
    private float hueSpeed = 0.6f;
    [SerializeField]
    private float huePerChar = 0.08f;
    [SerializeField]
    private HueAxis hueAxis;
    [SerializeField, Range(0f, 1f)]
    private float saturation = 1f;
    [SerializeField,Range(0f, 1f)]
    private float value = 1f;

    [Header("Diagnostika")]
    [Tooltip("Vypise do Console podrobny log o pozici pri startu a par snimku pote - pro ladeni.")]
    [SerializeField]
    private bool debugLogging = false;

    /// <summary>
    /// Stays -1 until the position is initialised, then counts the first five logged frames when
    /// debugLogging is on.
    /// </summary>
    int _framesSinceInit = -1;
    TMP_Text _text;
    RectTransform _rect;
    RectTransform _canvasRect;
    bool _positionInitialized;

    // Baze vertexu per sub-mesh (materialova vrstva TMP) - ulozena jen kdyz se text realne zmeni
    // a pak kazdy snimek ofsetovana.
    Vector3[][] _baselineVertices;

    /// <summary>
    /// The text string the baseline vertices and cached width belong to; any change to _text.text
    /// triggers a rebuild in the next Update.
    /// </summary>
    string _lastLayoutText;
    float _cachedPreferredWidth;

    public void SetSelfWarp(bool enabled) { selfWarp=enabled; }

    /// <summary>
    /// Subtracts, so a positive argument makes a leftward speed faster: -200 with
    /// AddScrollSpeed(50) becomes -250.
    /// </summary>
    public void AddScrollSpeed(float speed) { scrollSpeed -= speed; }
    public void SetScrollSpeed(float speed) { scrollSpeed = speed; }

    /// <summary>
    /// Runs before OnEnable, so the text is final when OnEnable forces the first layout rebuild.
    /// </summary>
    void Awake()
    {
        _text = GetComponent<TMP_Text>();
        _rect = GetComponent<RectTransform>();

        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas == null)
        {
            Debug.LogWarning("[WaveText] Objekt '" + name
                             + "' nema nad sebou zadny Canvas - pouzije se nouzova sirka (Fallback Canvas Half Width).");
        }
        else
        {
            _canvasRect = canvas.GetComponent<RectTransform>();
        }

        if (GetComponent<ContentSizeFitter>() != null)
        {
            Debug.LogError("[WaveText] Objekt '" + name + "' ma ContentSizeFitter - odeber ho.");
        }
        if (GetComponent<EntranceEffect>() != null)
        {
            Debug.LogWarning("[WaveText] Objekt '" + name
                             + "' ma i EntranceEffect - zkontroluj, ze ma Position Control = VerticalOnly nebo None (NE Full/HorizontalOnly).");
        }

        if (_text != null)
        {
            // Centered, unwrapped, overflowing text gives one line whose preferred width drives
            // the rect width and the wrap-around distance.
            _text.alignment = TextAlignmentOptions.Center;
            _text.textWrappingMode = TMPro.TextWrappingModes.NoWrap;
            _text.overflowMode = TMPro.TextOverflowModes.Overflow;
            
            // Inspector text gets the same newline-to-space conversion as text loaded from a file.
            _text.text = ConvertNewLines(_text.text);
        }

        if (loadFromFile)
        {
            LoadTextFromFile();
        }
    }

    /// <summary>
    /// The forced rebuild must come first: InitializePositionAndSize reads _cachedPreferredWidth,
    /// which only the rebuild sets.
    /// </summary>
    void OnEnable()
    {
        _positionInitialized = false;
        RebuildLayoutIfNeeded(true);
        InitializePositionAndSize();
    }

    void RebuildLayoutIfNeeded(bool force = false)
    {
        if (_text == null)
        {
            return;
        }

        // ForceMeshUpdate je drahe - rebuild meshe a kopie baseline jen kdyz se text skutecne zmeni.
        if (!force && string.Equals(_lastLayoutText, _text.text) )
        {
            return;
        }

        // Regenerates the glyph quads so textInfo and preferredWidth match the current string
        // before they are copied.
        _text.ForceMeshUpdate(false, false);
        _lastLayoutText = _text.text;
        // Floored at 10 so an empty text still gives a positive width for sizing and wrapping.
        _cachedPreferredWidth = Mathf.Max(_text.preferredWidth, 10f);

        TMP_TextInfo info = _text.textInfo;
        _baselineVertices = new Vector3[info.meshInfo.Length][];
        for (int m = 0; m < info.meshInfo.Length; m++)
        {
            // A copy is needed because AnimateCharacters overwrites meshInfo vertices every frame;
            // without it offsets would pile up on themselves.
            _baselineVertices[m] = (Vector3[])info.meshInfo[m].vertices.Clone();
        }

        // Sirka RectTransformu podle sirky textu.
        if (_rect != null)
        {
            _rect.sizeDelta = new Vector2(_cachedPreferredWidth, _rect.sizeDelta.y);
        }
    }

    /// <summary>
    /// If _text or _rect is missing this does nothing and leaves _positionInitialized false, so
    /// Update keeps retrying.
    /// </summary>
    void InitializePositionAndSize()
    {
        if (_positionInitialized || _text == null || _rect == null)
        {
            return;
        }

        if (scrollHorizontally)
        {
            float leftOffset = LeftEdgeOffset(_cachedPreferredWidth);
            float rightOffset = RightEdgeOffset(_cachedPreferredWidth);
            float halfWidth = CanvasHalfWidth;

            // Text zacina tesne za tou hranou Canvasu, odkud se ma objevit.
            float startX = scrollSpeed < 0f ? halfWidth - leftOffset : -halfWidth - rightOffset;
            _rect.anchoredPosition = new Vector2(startX, _rect.anchoredPosition.y);

            if (debugLogging)
            {
                Debug.Log("[" + nameof(WaveText) + "] INIT: canvasHalfWidth=" + halfWidth.ToString("F1") + ", "
                          + "textWidth=" + _cachedPreferredWidth.ToString("F1")
                          + ", pivot.x=" + _rect.pivot.x.ToString("F2")
                          + ", startX=" + startX.ToString("F1"));
            }
        }

        _positionInitialized = true;
        _framesSinceInit = 0;
    }

    void LoadTextFromFile()
    {
        string fullPath = Path.Combine(Application.streamingAssetsPath, textFilePath);
        try
        {
            if (File.Exists(fullPath))
            {
                _text.text = ConvertNewLines(File.ReadAllText(fullPath));
            }
            else
            {
                Debug.LogError("[WaveText] Soubor s textem nenalezen: " + fullPath + ".");
            }
        }
        catch (Exception ex)
        {
         Debug.LogError("[WaveText] Chyba pri cteni souboru " + fullPath + ": " + ex.Message);
        }
    }

    // Konce radku se v jednoradkovem scrolleru nahrazuji mezerami.
    string ConvertNewLines(string text)
    {
        // CRLF is normalised first so a blank line saved as \r\n\r\n is still seen as a double
        // newline.
        text = text.Replace("\r\n", "\n"); // soubor ulozeny s CRLF i s LF, at je system jakykoli
        // The double newline is replaced before single ones; in the other order it would become
        // two short gaps.
        text = text.Replace("\n\n",
                            "                                                           "); // prazdny radek = dlouha mezera
        return text.Replace("\n", "     "); // 5x mezera
    }

    float CanvasHalfWidth
    {
        get
        {
            if (_canvasRect != null)
            {
                return _canvasRect.rect.width * 0.5f;
            }
            return fallbackCanvasHalfWidth;
        }
    }

    // Offset leve/prave hrany textu od jeho pozice podle pivotu.
    float LeftEdgeOffset(float textWidth)
    {
        // With pivot 0.5 and width 1000 this gives -500: the left edge sits 500 left of the
        // anchored x. Pivot 0 gives 0.
        return -_rect.pivot.x * textWidth;
    }

    float RightEdgeOffset(float textWidth)
    {
        return (1f - _rect.pivot.x) * textWidth;
    }

    /// <summary>
    /// The layout check runs first, so the edge offsets below use the width of the current text.
    /// </summary>
    void Update()
    {
        if (_text == null)
        {
            return;
        }

        RebuildLayoutIfNeeded();
        float canvasHalfWidth = CanvasHalfWidth;
        float leftOffset = LeftEdgeOffset(_cachedPreferredWidth);
        float rightOffset = RightEdgeOffset(_cachedPreferredWidth);

        if (!_positionInitialized)
        {
            InitializePositionAndSize();
        }
        else if (scrollHorizontally && _rect != null)
        {
            Vector2 pos = _rect.anchoredPosition;
            // At -200 px/s and a 0.016 s frame the text moves 3.2 px left.
            pos.x += scrollSpeed * Time.deltaTime;

            // Kdyz text cely odjede za hranu Canvasu, zacne znovu za protejsi hranou.
            if (scrollSpeed < 0f && pos.x + rightOffset < -canvasHalfWidth)
            {
                pos.x = canvasHalfWidth - leftOffset;
            }
            else if (scrollSpeed > 0f && pos.x + leftOffset > canvasHalfWidth)
            {
                pos.x = -canvasHalfWidth - rightOffset;
            }

            _rect.anchoredPosition = pos;
        }

        if (debugLogging && _framesSinceInit >= 0 && _framesSinceInit < 5)
        {
            Debug.Log("[" + nameof(WaveText) + "] frame+" + _framesSinceInit + ": anchoredPosition=" + _rect.anchoredPosition);
            _framesSinceInit++;
        }

        AnimateCharacters(canvasHalfWidth);
    }

    /// <summary>
    /// Rebuilds every visible glyph from the baseline each frame, so results depend only on
    /// Time.time and the settings, never on earlier frames.
    /// </summary>
    void AnimateCharacters(float canvasHalfWidth)
    {
        if (_text == null || _baselineVertices == null)
        {
            return;
        }

        TMP_TextInfo info = _text.textInfo;
        // Kazde pismeno jsou 4 vertexy (quad) v sub-meshi sve materialove vrstvy.
        // Pismena mimo viditelnou plochu (+ cullMargin) se jen vrati na baseline.
        float curTextPos = _rect.anchoredPosition.x;
        float cullLeft  = -canvasHalfWidth - cullMargin;
        float cullRight =  canvasHalfWidth + cullMargin;

        for (int i = 0; i < info.characterCount; i++)
        {
            TMP_CharacterInfo charInfo = info.characterInfo[i];
            // Glyphs without a visible quad, such as spaces, have no vertices to move.
            if (!charInfo.isVisible  )
            {
                continue;
            }
            // materialReferenceIndex picks the sub-mesh, and vertexIndex is the first of the
            // glyph's four vertices in it.
            int meshIndex  = charInfo.materialReferenceIndex;
            int vertStart  = charInfo.vertexIndex;
            Vector3[] baseVerts = _baselineVertices[meshIndex];
            Vector3[] outVerts  = info.meshInfo[meshIndex].vertices;

            // baseVerts[].x jsou offsety vuci pozici textu v Canvasu.
            float absX = curTextPos + baseVerts[vertStart].x;
            if (absX < cullLeft || absX > cullRight)
            {
                outVerts[vertStart] = baseVerts[vertStart];
                outVerts[vertStart + 1] = baseVerts[vertStart + 1];
                outVerts[vertStart + 2] = baseVerts[vertStart + 2];
                outVerts[vertStart + 3] = baseVerts[vertStart + 3];
                continue;
            }

            float yOffset = DemoEasing.Evaluate(verticalMode, Time.time, frequency, amplitude, i * phasePerChar);
            float xOffset = horizontalWiggle
                ? DemoEasing.Evaluate(DemoEasing.WaveMode.Sine, Time.time, wiggleFrequency, wiggleAmplitude, i * phasePerChar)
                : 0f;
            Vector3 offset = new Vector3(xOffset, yOffset, 0f);

            if (selfWarp)
            {
                // The bottom-edge term is shifted by PI, so it moves opposite to the top edge. The
                // 1.7 per letter keeps neighbours out of step.
                float warpDelta = Mathf.Sin(Time.time * selfWarpFrequency + i * 1.7f) * selfWarpAmplitude;
                float warp2 = Mathf.Sin(Time.time * selfWarpFrequency + i * 1.7f + Mathf.PI) * selfWarpAmplitude * 0.6f;

                Vector3 p0 = baseVerts[vertStart];
                Vector3 p1 = baseVerts[vertStart + 1];
                Vector3 p2 = baseVerts[vertStart + 2];
                Vector3 p3 = baseVerts[vertStart + 3];

                outVerts[vertStart] = p0 + offset + new Vector3(warp2, 0f, 0f);
                outVerts[vertStart + 1] = p1 + offset + new Vector3(warpDelta, 0f, 0f);
                outVerts[vertStart + 2] = p2 + offset + new Vector3(warpDelta, 0f, 0f);
                outVerts[vertStart + 3] = p3 + offset + new Vector3(warp2, 0f, 0f);
            }
            else
            {
                outVerts[vertStart] = baseVerts[vertStart] + offset;
                outVerts[vertStart + 1] = baseVerts[vertStart + 1] + offset;
                outVerts[vertStart + 2] = baseVerts[vertStart + 2] + offset;
                outVerts[vertStart + 3] = baseVerts[vertStart + 3] + offset;
            }

            if (rainbow)
            {
                Color32[] colors = info.meshInfo[meshIndex].colors32;
                // PerVerticalOffset divides yOffset by amplitude, so a letter at full height adds
                // huePerChar and one at the bottom subtracts it. The Max guards against an
                // amplitude of zero.
                float hueKey = hueAxis == HueAxis.PerVerticalOffset
                    ? (yOffset / Mathf.Max(amplitude, 0.001f)) * huePerChar
                    : i * huePerChar;
                // Repeat wraps the hue into 0..1. At time 2 with hueSpeed 0.6, letter 5 and
                // huePerChar 0.08, 1.2 + 0.4 = 1.6 gives hue 0.6.
                Color32 col32 = Color.HSVToRGB(Mathf.Repeat(Time.time * hueSpeed + hueKey, 1f), saturation, value);
                colors[vertStart] = col32;
                colors[vertStart + 1] = col32;
                colors[vertStart + 2] = col32;
                colors[vertStart + 3] = col32;
            }
        }

        // Zapsat zmeny do vsech sub-meshu.
        for (int m = 0; m < info.meshInfo.Length; m++)
        {
            TMP_MeshInfo mi = info.meshInfo[m];
            mi.mesh.vertices = mi.vertices;
            if (rainbow)
            {
                mi.mesh.colors32 = mi.colors32;
            }
            // Pushes the modified mesh to the renderer for sub-mesh m without a full TMP mesh
            // regeneration.
            _text.UpdateGeometry(mi.mesh, m);
        }
    }
}
