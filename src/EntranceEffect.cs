using System.Collections;
using UnityEngine;

/// <summary>
/// Univerzalni efekt prichodu / odchodu pro UI prvek (rika se mu zprava, napis, co chces).
/// Pouziti v inspectoru: nastavis co se ma stat (pozice + osa(y), prolinani) a delku. Pak z jineho skriptu
/// spustis PlayIn() / PlayOut() jako coroutine.
/// Pri prichodu pouzivam "doskok" (ease-out-back) za ciloveho bodu - vysledek je mirny cukanec za cil a zpet,
/// jako odraz micku. Pri odchodu se doskok nepouziva, jede se hladce pryc.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class EntranceEffect : MonoBehaviour
{
    public enum PositionControl { Full, VerticalOnly, HorizontalOnly, None }
    public enum SlideFrom { None, Left, Right, Top, Bottom }

    [Header("Co se ma stat pri prichodu")]
    [Tooltip("Full = normalni chovani. VerticalOnly/HorizontalOnly = ovlada jen jednu osu (napr. pro WaveText, ktery si X ridi sam). None = jen fade.")]
    [SerializeField] private PositionControl positionControl = PositionControl.Full;
    [SerializeField] private bool fadeIn = true;
    [SerializeField] private SlideFrom slideFrom = SlideFrom.Top;
    [SerializeField] private float slideDistance = 400f;
    [SerializeField] private float duration = 0.6f;
    [Tooltip("Pri prichodu pouzije mirny 'doskok' za cil (jako micek). Pri odchodu se doskok nepouziva, jede se hladce pryc.")]
    [SerializeField] private bool overshootOnEnter = true;

    private RectTransform _rect;
    private CanvasGroup _group;
    private Vector2 _restPosition;

    private void Awake()
    {
        _rect = GetComponent<RectTransform>();
        _group = GetComponent<CanvasGroup>();
        if (_group == null) _group = gameObject.AddComponent<CanvasGroup>();
        // The rest position is captured only here. A later layout change leaves PlayIn aiming at
        // the old spot until RebaseRestPosition is called.
        _restPosition = _rect.anchoredPosition;
    }

    /// <summary>Pokud se mezi Awake a prvnim PlayIn zmeni anchoredPosition (napr. canvas scaler),
    /// tohle si zaktualizuje referencni klidovou pozici (normalne neni treba, jen pojistka).</summary>
    public void RebaseRestPosition() => _restPosition = _rect.anchoredPosition;

    private void ApplyPosition(Vector2 target)
    {
        Vector2 cur = _rect.anchoredPosition;
        // An axis not covered by positionControl keeps its current value, so another script can
        // keep driving that axis during the animation.
        float x = (positionControl == PositionControl.Full || positionControl == PositionControl.HorizontalOnly) ? target.x : cur.x;
        float y = (positionControl == PositionControl.Full || positionControl == PositionControl.VerticalOnly) ? target.y : cur.y;
        _rect.anchoredPosition = new Vector2(x, y);
    }

    /// <summary>Prichod: prvek dojede do sve klidove pozice (pri overshootOnEnter s mirnym "doskokem" za cil).</summary>
    public IEnumerator PlayIn()
    {
        // PlayOut ends by deactivating the object, so PlayIn has to reactivate it.
        gameObject.SetActive(true);
        _group.alpha = fadeIn ? 0f : 1f;

        if (positionControl != PositionControl.None)
        {
            Vector2 start = _restPosition + SlideOffset();
            ApplyPosition(start);

            float t = 0f;
            while (t < duration)
            {
                t += Time.deltaTime;
                float f = Mathf.Clamp01(t / duration);
                float e = overshootOnEnter ? EaseOutBack(f) : EaseOutQuad(f);
                // LerpUnclamped is required because EaseOutBack rises above 1, peaking at about
                // 1.10 near f = 0.58. That carries the element past the rest position before it
                // settles back. A clamped Lerp would cut the overshoot off.
                ApplyPosition(Vector2.LerpUnclamped(start, _restPosition, e));
                if (fadeIn) _group.alpha = Mathf.Clamp01(f);
                yield return null;
            }
            // Snaps to the exact rest position and full alpha. The last step can leave f at 1 with
            // e slightly off, and when duration <= 0 the loop never runs at all.
            ApplyPosition(_restPosition);
            _group.alpha = 1f;
        }
        else
        {
            // Bez pozicniho efektu - jen plynuly nabeh pruhlednosti na plnou silu (bez doskoku).
            float t = 0f;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (fadeIn) _group.alpha = Mathf.Clamp01(t / duration);
                yield return null;
            }
            _group.alpha = 1f;
        }
    }

    /// <summary>Odchod: text klidne (hladce, bez doskoku) odjede pryc (Ease-In-Quad).</summary>
    public IEnumerator PlayOut()
    {
        float startAlpha = _group.alpha;

        if (positionControl != PositionControl.None)
        {
            // Starts from the current position, not _restPosition, so a PlayOut begun in the
            // middle of PlayIn continues without a jump.
            Vector2 start = _rect.anchoredPosition;
            Vector2 end = _restPosition + SlideOffset();

            float t = 0f;
            while (t < duration)
            {
                t += Time.deltaTime;
                float e = EaseInQuad(Mathf.Clamp01(t / duration));
                ApplyPosition(Vector2.Lerp(start, end, e));
                if (fadeIn) _group.alpha = Mathf.Lerp(startAlpha, 0f, e);
                yield return null;
            }
        }
        else
        {
            float t = 0f;
            while (t < duration)
            {
                t += Time.deltaTime;
                if (fadeIn) _group.alpha = Mathf.Lerp(startAlpha, 0f, Mathf.Clamp01(t / duration));
                yield return null;
            }
        }

        gameObject.SetActive(false);
    }

    private Vector2 SlideOffset()
    {
        switch (slideFrom)
        {
            case SlideFrom.Left:   return new Vector2(-slideDistance, 0f);
            case SlideFrom.Right:  return new Vector2(slideDistance, 0f);
            case SlideFrom.Top:    return new Vector2(0f, slideDistance);
            case SlideFrom.Bottom: return new Vector2(0f, -slideDistance);
            // SlideFrom.None gives a zero offset, so only the fade is visible even with position
            // control on.
            default:               return Vector2.zero;
        }
    }

    // --- Krivky pohybu ---
    // Ease-Out-Quad: rychlý start, pomaly dojezd - pouziva se pri prichodu bez doskoku.
    private static float EaseOutQuad(float x) => 1f - (1f - x) * (1f - x);
    // Ease-In-Quad: pomaly start, rychle pryc - pouziva se pri odchodu.
    private static float EaseInQuad(float x) => x * x;
    // Ease-Out-Back: rychlý vstup za cil, pak mirny zpetny odraz a ustaleni - pouziva se pri prichodu.
    private static float EaseOutBack(float x)
    {
        // c3 = c1 + 1 pins the curve ends. At x = 0 (e = -1) it gives 1 - 2.70158 + 1.70158 = 0,
        // and at x = 1 (e = 0) it gives 1.
        const float c1 = 1.70158f;
        const float c3 = c1 + 1f;
        float e = x - 1f;
        return 1f + c3 * e * e * e + c1 * e * e;
    }
}
