using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Retro Doom-styl "ohen" - klasicky algoritmus: dole hori plamen (zdroj tepla), kazdy pixel nahore
/// dostane teplotu pixelu pod nim minus malinke nahodne vyhasnuti, takze se vse smerem nahoru
/// hezky vygraduje od bile pres oranzovou a cervenou az do pruhledne.
/// ZPUSOB FUNGOVANI: simulace bezi v NIZKEM rozliseni (vychozi 60x40) a do Unity se kresli pres RawImage
/// s filterMode = Point (zadna interpolace) - proto ten "retro pixelovany" vzhled, i kdyz okno je velke.
/// POZOR NA VYKON: textura se neprepocitava kazdy snimek - CPU ji obsluhuje updatesPerSecond-krat za sekundu
/// (vychozi 20Hz = 50 ms). Drzet rozliseni nizko.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class FireEffect : MonoBehaviour
{
    [Header("Rozliseni simulace (male = autenticky 'pixelovany' retro vzhled)")]
    [SerializeField] private int width = 60;
    [SerializeField] private int height = 40;

    [Header("Chovani ohne")]
    [SerializeField] private int updatesPerSecond = 20;
    [Range(0, 36)][SerializeField] private int sourceIntensity = 36;
    [Range(0, 3)][SerializeField] private int maxDecay = 2;

    private Texture2D _texture;
    private byte[] _heat;
    private Color32[] _pixelsCache;
    private Color32[] _palette;
    private float _timer;
    private int _baseSourceIntensity;
    private bool _extinguishing;
    private float _extinguishTimer;
    private float _extinguishDuration;
    private int _extinguishStartIntensity;
    private int _currentSourceIntensity;

    private void Awake()
    {
        // The long cast keeps the product from overflowing int for huge sizes. 22500 is 150 x 150.
        if ((long)width * height > 22500)
            Debug.LogWarning($"[{nameof(FireEffect)}] Rozliseni {width}x{height} je hodne velke pro " +
                "tenhle typ efektu - je to MALA pixelovana textura, ktera se stejne jen roztahne pres " +
                "RawImage na libovolnou velikost. Vetsi rozliseni = mnohem vyssi narok na vykon bez " +
                "vizualniho zlepseni. Doporuceno zustat pod cca 150x150.");

        _texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
        // Point filtering keeps each simulated cell a sharp block when the texture is stretched.
        _texture.filterMode = FilterMode.Point;
        _texture.wrapMode = TextureWrapMode.Clamp;

        _heat = new byte[width * height];
        _pixelsCache = new Color32[width * height];
        BuildPalette();

        _baseSourceIntensity = sourceIntensity;
        _currentSourceIntensity = sourceIntensity;

        // Dole vsechny pixely = teplota zdroje ohne.
        for (int x = 0; x < width; x++)
            _heat[(height - 1) * width + x] = (byte)sourceIntensity;

        GetComponent<RawImage>().texture = _texture;
        Render();
    }

    /// <summary>Paleta 0-36: pruhledna cerna (teplota 0 = zhasnuto) -> tmave cervena -> cervena -> oranzova -> svetle zluta.</summary>
    private void BuildPalette()
    {
        _palette = new Color32[37];
        for (int i = 0; i <= 36; i++)
        {
            // Heat 18 gives t = 0.5, which is the start of the red-to-orange segment, so pure red
            // (200,30,0).
            float t = i / 36f;
            _palette[i] = FireGradient(t);
        }
    }

    private static Color32 FireGradient(float t)
    {
        Color32 black = new Color32(0, 0, 0, 0);
        Color32 darkRed = new Color32(90, 0, 0, 255);
        Color32 red = new Color32(200, 30, 0, 255);
        Color32 orange = new Color32(255, 140, 0, 255);
        Color32 yellow = new Color32(255, 255, 200, 255);

        // Heat 0 maps to fully transparent black, so cold cells show whatever is behind the
        // RawImage. The segment borders 0.2 / 0.5 / 0.8 fall at heat 7.2 / 18 / 28.8.
        if (t < 0.2f)  return Color32.Lerp(black, darkRed, t / 0.2f);
        if (t < 0.5f)  return Color32.Lerp(darkRed, red, (t - 0.2f) / 0.3f);
        if (t < 0.8f)  return Color32.Lerp(red, orange, (t - 0.5f) / 0.3f);
        return Color32.Lerp(orange, yellow, (t - 0.8f) / 0.2f);
    }

    /// <summary>Zhasne ohen - intenzita zdroje plynule klesne k 0, takze plamen sam zmizi.
    /// duration = za jak dlouho presne (sekundy).</summary>
    public void Extinguish(float duration = 1.5f)
    {
        _extinguishing = true;
        _extinguishTimer = 0f;
        // The 0.01 s floor prevents a division by zero in Update when duration is 0 or negative.
        _extinguishDuration = Mathf.Max(0.01f, duration);
        _extinguishStartIntensity = _currentSourceIntensity;
    }

    /// <summary>Opetovne rozfouka ohen na puvodni intenzitu.</summary>
    public void Reignite(float duration = 1f)
    {
        _extinguishing = false;
        // Zeroing _timer delays the next simulation step by a full step.
        _timer = 0f;
        StartCoroutineReigniteInternal(duration);
    }

    private void StartCoroutineReigniteInternal(float duration)
    {
        // Cancels a previous reignite ramp so two ramps never write the intensity at once. This
        // stops every coroutine on this component.
        StopAllCoroutines();
        StartCoroutine(ReigniteRoutine(duration));
    }

    private IEnumerator ReigniteRoutine(float duration)
    {
        float start = _currentSourceIntensity;
        float t = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            _currentSourceIntensity = Mathf.RoundToInt(Mathf.Lerp(start, _baseSourceIntensity, Mathf.Clamp01(t / duration)));
            yield return null;
        }
        _currentSourceIntensity = _baseSourceIntensity;
    }

    private void Update()
    {
        if (_extinguishing)
        {
            _extinguishTimer += Time.deltaTime;
            float t = Mathf.Clamp01(_extinguishTimer / _extinguishDuration);
            // Example: start 36 and duration 1.5 s give 18 after 0.75 s and 0 after 1.5 s.
            _currentSourceIntensity = Mathf.RoundToInt(Mathf.Lerp(_extinguishStartIntensity, 0f, t));
        }

        _timer += Time.deltaTime;
        // Max(1, ...) avoids dividing by zero when updatesPerSecond is 0 or negative. With 20 the
        // step is 0.05 s.
        float step = 1f / Mathf.Max(1, updatesPerSecond);
        if (_timer < step) return;
        // The timer is reset instead of having step subtracted, so leftover time is dropped and
        // the real rate is at most updatesPerSecond.
        _timer = 0f;

        // Obnovi zdroj ohne dole - s _currentSourceIntensity, ktera pri Extinguish() / Reignite() klesa/roste k cili.
        for (int x = 0; x < width; x++)
            _heat[(height - 1) * width + x] = (byte)_currentSourceIntensity;

        StepFire();
        Render();
    }

    /// <summary>Klasicky Doom: pro kazdy pixel (krome horniho radku) vezmi jeho teplotu,
    /// odecti maly nahodny pokles tepla a zapis ji do pixelu o radek vys (s malym nahodnym horizontalnim posunem).</summary>
    private void StepFire()
    {
        for (int x = 0; x < width; x++)
        {
            // Starting at y = 1 means row 0 only receives heat. The row at index height - 1 is
            // read as a source and is never written by this pass.
            for (int y = 1; y < height; y++)
            {
                int src = y * width + x;
                int decay = Random.Range(0, maxDecay + 1);
                int drift = Random.Range(-1, 2);
                int dstX = Mathf.Clamp(x + drift, 0, width - 1);
                int dst = (y - 1) * width + dstX;

                // Max(0, ...) stops the byte cast from wrapping a negative value up to a hot one,
                // for example -1 to 255.
                int newHeat = Mathf.Max(0, _heat[src] - decay);
                // Drift moves the target column by -1..+1, clamped at the edges. Several sources
                // can hit the same cell, and the later write in loop order wins. Cells written
                // into the next column can be read again later in the same pass.
                _heat[dst] = (byte)newHeat;
            }
        }
    }

    private void Render()
    {
        for (int i = 0; i < _pixelsCache.Length; i++)
            _pixelsCache[i] = _palette[Mathf.Clamp(_heat[i], 0, 36)];
        _texture.SetPixels32(_pixelsCache);
        _texture.Apply(false, false);
    }
}
