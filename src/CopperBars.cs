using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Demo vyukovy skript: "copper bars" - tenke vodorovne pruhy, ktere se svisle vlni (sinusovka)
/// a plynule meni barvu (duha).
///
/// Pruhy se generuji procedurualne jako potomci tohoto objektu - bud z prefabu, nebo jako
/// obycejne UI Image. Pri zmene hodnot v Inspektoru za behu se pruhy vygeneruji znovu pres `Rebuild()`.
/// </summary>
public class CopperBars : MonoBehaviour
{
    [Header("Prefab (volitelne, doporuceno)")]
    [Tooltip("Jednoduchy UI Image GameObject. Pokud prazdne, pouzije se vygenerovany bily obdelnik.")]
    [SerializeField] private GameObject barPrefab;

    [Header("Pocet a vzhled")]
    [SerializeField] private int barCount = 6;
    [SerializeField] private float barHeight = 14f;   // tenke pruhy
    [SerializeField] private float barWidth = 900f;  // hodne siroke pruhy

    [Header("Pohyb")]
    [SerializeField] private float verticalRange = 120f;   // amplituda svisleho pohybu
    [SerializeField] private float waveSpeed = 1.2f;       // rychlost vlny
    [SerializeField] private float phasePerBar = 0.5f;     // posun faze mezi jednotlivymi pruhy

    [Header("Barvy")]
    [SerializeField] private float hueSpeed = 0.25f;       // jak rychle se meni odstin
    [SerializeField] private float huePerBar = 0.12f;      // kazdy bar ma jiny offset barvy, ale casem se vsechny meni samy - rainbow efekt
    [SerializeField, Range(0f, 1f)] private float saturation = 0.9f;
    [SerializeField, Range(0f, 1f)] private float value = 1f;

    private RectTransform[] _bars;
    private Image[] _images;
    private bool _dirty;

    /// <summary>
    /// Jeden sdileny bily 1x1 sprite (vygeneruje se jednou a pak se jen vraci).
    /// </summary>
    private static Sprite _whitePixel;
    private static Sprite GetWhitePixelSprite()
    {
        // Unity's null check is also true for a destroyed object, so the sprite is recreated if it
        // was unloaded.
        if (_whitePixel != null)
        {
            return _whitePixel;
        }

        // Created once and shared by all instances; it is never destroyed here.
        var tex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
        tex.SetPixel(0, 0, Color.white);
        tex.Apply();
        tex.filterMode = FilterMode.Point;

        // Pivot uprostred spritu.
        _whitePixel = Sprite.Create(tex, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f), 1f);
        return _whitePixel;
    }

    private void Awake()
    {
        if (GetComponentInParent<Canvas>() == null)
        {
            Debug.LogError($"[{nameof(CopperBars)}] Objekt '{name}' NENI pod zadnym Canvasem! Presun ho (nebo jeho rodice) tak, aby byl potomkem objektu s komponentou Canvas v Hierarchy - jinak se bary nikdy nevykresli, i kdyz se hybou spravne.");
        }

        if (barPrefab == null)
        {
            Debug.LogWarning($"[{nameof(CopperBars)}] Neni prirazen 'Bar Prefab' - pouziva se vygenerovany bily obdelnik. Pro plnou kontrolu vzhledu v Editoru vytvor prefab (Image) a prirad ho sem.");
        }

        Rebuild();
    }

    private void OnValidate()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // Nothing is rebuilt here. The flag defers Rebuild to the next Update, and edits made
        // outside play mode are ignored.
        _dirty = true;
    }

    private void Rebuild()
    {
        // Removes every child, not only earlier bars. Going backwards keeps the indices valid when
        // DestroyImmediate removes children at once. Destroy in play mode takes effect only at the
        // end of the frame.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            var child = transform.GetChild(i).gameObject;
            if (Application.isPlaying)
            {
                Destroy(child);
            }
            else
            {
                DestroyImmediate(child);
            }
        }

        // A negative count becomes 0, which leaves empty arrays and nothing to animate.
        barCount = Mathf.Max(0, barCount);
        _bars = new RectTransform[barCount];
        _images = new Image[barCount];

        for (int i = 0; i < barCount; i++)
        {
            GameObject go;
            if (barPrefab != null)
            {
                go = Instantiate(barPrefab, transform);
                go.name = $"CopperBar_{i}";
                if (go.GetComponent<Image>() == null)
                {
                    Debug.LogError($"[{nameof(CopperBars)}] Bar Prefab '{barPrefab.name}' nema komponentu Image - barva/vykresleni nebude fungovat.");
                }
            }
            else
            {
                go = new GameObject($"CopperBar_{i}", typeof(RectTransform), typeof(Image));
                go.transform.SetParent(transform, false);
                go.GetComponent<Image>().sprite = GetWhitePixelSprite();
            }

            var rt = go.GetComponent<RectTransform>();
            if (rt == null)
            {
                Debug.LogError($"[{nameof(CopperBars)}] Prefab '{barPrefab?.name}' nema RectTransform (neni UI objekt?) - pruh se nebude spravne pozicovat.");
                // The slot stays null and Update skips it, but the object remains a child.
                continue;
            }

            // sizeDelta equals the bar size only when the anchors coincide. A prefab with
            // stretched anchors would have these values added to its anchored size.
            rt.sizeDelta = new Vector2(barWidth, barHeight);
            rt.anchoredPosition = Vector2.zero;

            var image = go.GetComponent<Image>();
            if (image != null)
            {
                // Start from white; Update sets the real color each frame.
                image.color = Color.white;
            }

            _bars[i] = rt;
            _images[i] = image;
        }
    }

    private void Update()
    {
        if (_dirty)
        {
            _dirty = false;
            Rebuild();
        }

        if (_bars == null)
        {
            return;
        }

        for (int i = 0; i < _bars.Length; i++)
        {
            if (_bars[i] == null)
            {
                continue;
            }

            // Pohyb: kazdy pruh se svisle vlni po sinusovce, sousedni pruhy jsou posunute
            // ve fazi o phasePerBar, takze dohromady tvori vlnu.
            float phase = Time.time * waveSpeed + i * phasePerBar;
            // Phase is in radians. With waveSpeed 1.2 a full wave takes about 5.2 s, and
            // phasePerBar 0.5 puts bar 5 2.5 rad behind bar 0. y ranges over ±verticalRange around
            // the anchor.
            float y = Mathf.Sin(phase) * verticalRange;
            _bars[i].anchoredPosition = new Vector2(0f, y);

            if (_images[i] != null)
            {
                // Odstin (hue) se meni s casem plus offset kazdeho pruhu, takze se vsechny meni, ale kazdy v jine fazi.
                float hue = Mathf.Repeat(Time.time * hueSpeed + i * huePerBar, 1f);
                _images[i].color = Color.HSVToRGB(hue, saturation, value);
            }
        }
    }
}
