using UnityEngine;

/// <summary>
/// Demo vyukovy skript: necha UI prvek (RectTransform) poskakovat a pohybovat se po zvolene krivce.
/// Pozice se nastavuje pres `anchoredPosition`, takze prvek musi byt v Canvasu.
///
/// Rezimy pohybu: svisla vlna (sine/bounce) s volitelnou vodorovnou sinusovkou, nebo lezata osmicka
/// (lemniscate). Volitelne lze prvek take naklanet (rotace kolem osy Z).
/// Pohyb se pocita jako odchylka od pocatecni pozice, takze prvek pri startu neskoci.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class BouncyRect : MonoBehaviour
{
    // --- cesta pohybu ---
    public enum PathMode
    {
        /// <summary>Puvodni chovani - svisla vlna (verticalMode) + volitelna vodorovna sinusovka.</summary>
        SineOrBounce,
        /// <summary>Lemniscate - lezata osmicka.</summary>
        Lemniscate,
    }

    [Header("Rezim pohybu")]
    [SerializeField] private PathMode pathMode = PathMode.SineOrBounce;

    /// <summary>
    /// Posun faze pro SVISLOU slozku pohybu.
    /// </summary>
    [SerializeField] private float verticalPhase = 0f;

    [Tooltip("Kde na krivce zacina 'klidova' pozice (0..1 = jeden cyklus). VYCHOZI 0 = puvodni chovani beze zmeny. Zkus napr. 0.5 pro jiny bod odrazu/vrcholu.")]
    [Range(0f, 1f)]
    [SerializeField] private float verticalStartPhase = 0f;

    [Tooltip("Kde na krivce zacina 'klidova' pozice (0..1 = jeden cyklus). VYCHOZI 0 = puvodni chovani beze zmeny.")]
    [Range(0f, 1f)]
    [SerializeField] private float horizontalStartPhase = 0f;

    // --- naklaneni (tilt) ---
    [Header("Naklaneni (rotace Z) - stejny princip jako StarField.SetAngleBounceEnabled")]
    [SerializeField] private bool angleTiltEnabled = false;
    [SerializeField] private DemoEasing.WaveMode angleTiltMode = DemoEasing.WaveMode.Bounce;

    [SerializeField] private float angleTiltAmplitudeDegrees = 15f;
    [SerializeField] private float angleTiltFrequency = 0.5f;

    private RectTransform _rect;
    private Vector2 _basePosition;
    private float _localStartTime;
    private Vector2 _initialOffset;
    private bool _initialOffsetCaptured;
    private float _angleTiltStartTime;
    private float _angleTiltInitialOffset;
    private bool _angleTiltInitialCaptured;

    // --- sine/bounce ---
    [Header("Sine / Bounce - svisly pohyb")]
    [SerializeField] private DemoEasing.WaveMode verticalMode = DemoEasing.WaveMode.Bounce;
    [SerializeField] private float verticalAmplitude = 40f;     // jak moc se hybe nahoru/dolu
    [SerializeField] private float verticalFrequency = 1f;      // kolikrat za sekundu

    [Header("Sine / Bounce - vodorovny pohyb (do stran)")]
    [SerializeField] private bool horizontalEnabled = true;
    [SerializeField] private float horizontalAmplitude = 60f;   // jak moc se hybe do stran
    [SerializeField] private float horizontalFrequency = 0.5f;  // pomalejsi nez vertikalni

    // Aby se horizontalni a vertikalni osa navzajem neprekryvaly, zacinaji s faze posunutou o ctvrtinu cyklu.
    [SerializeField] private float horizontalPhase = 0.25f;

    // --- lemniscate (lezata osmicka) ---
    [Header("Lemniscate (lezata osmicka)")]
    [SerializeField] private float lemniscateWidth = 220f;   // sirka osmicky (px)
    [SerializeField] private float lemniscateHeight = 90f;   // vyska osmicky (px)
    [SerializeField] private float lemniscateSpeed = 0.35f;  // cyklu osmicky za sekundu

    [Tooltip("Ktery bod na krivce odpovida 'klidove' pozici (0..1 = jeden pruchod smyckou). 0.25 (vychozi) = prirozeny prusecik uprostred osmicky. 0 = hrot jedne z smycek.")]
    [Range(0f, 1f)]
    [SerializeField] private float lemniscateStartPhase = 0.25f;

    [Tooltip("Remapuje prubeh casu behem jedne smycky - pouzij k vytvoreni zpomaleni na krajich/hrotech osmicky.")]
    [SerializeField] private AnimationCurve lemniscateEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    private void Awake()
    {
        _rect = GetComponent<RectTransform>();
        // Aktualni anchoredPosition slouzi jako stred oscilace, takze objekt zustane zhruba tam,
        // kam ho umistil navrhar sceny.
        _basePosition = _rect.anchoredPosition;

        // UI objekt MUSI mit Canvas nad sebou v hierarchii, jinak se nevykresli (i kdyz se jeho
        // anchoredPosition meni spravne). Proto to overime a pripadne zalogujeme chybu.
        if (GetComponentInParent<Canvas>() == null)
        {
            // Only logs; the component still moves the element.
            Debug.LogError($"[{nameof(BouncyRect)}] Objekt '{name}' nema nad sebou v hierarchii zadny Canvas! UI prvky bez Canvasu se nevykresli spravne.");
        }
    }

    private void OnEnable()
    {
        // Cas startu si kazdy prvek pamatuje zvlast, takze pri kazdem zapnuti
        // zacne pohyb znovu od zacatku.
        _localStartTime = Time.time;
        // Clearing the flag makes the next Update capture a fresh starting offset, so re-enabling
        // does not make the element jump.
        _initialOffsetCaptured = false;
    }

    /// <summary>
    /// Zapamatuje AKTUALNI anchoredPosition jako novy stred oscilace - beh pohybu se tim neprerusi.
    /// </summary>
    public void RebaseToCurrentPosition()
    {
        // Neither the start time nor the captured initial offset is reset, so the curve carries on
        // where it was.
        _basePosition = _rect.anchoredPosition;
    }

    /// <summary>
    /// Zapne/vypne naklaneni prvku; naklaneni pak zacina znovu od aktualniho casu.
    /// </summary>
    public void SetAngleTiltEnabled(bool enabled)
    {
        angleTiltEnabled = enabled;
        _angleTiltStartTime = Time.time;
        // The next Update re-captures the starting angle, so the tilt begins from 0 degrees.
        _angleTiltInitialCaptured = false;
    }

    private void Update()
    {
        // Time since the last OnEnable, in scaled time, so the motion freezes when Time.timeScale
        // is 0 and starts over on every re-enable.
        float t = Time.time - _localStartTime;

        Vector2 currentOffset = pathMode == PathMode.Lemniscate
            ? ComputeLemniscateOffset(t)
            : ComputeSineBounceOffset(t);

        // Prvni vypocteny offset si zapamatujeme a odecitame ho, takze pohyb zacne od 0 (bez skoku objektu).
        if (!_initialOffsetCaptured)
        {
            _initialOffset = currentOffset;
            _initialOffsetCaptured = true;
        }

        // Subtracting the first offset puts the element exactly at _basePosition on the first
        // frame, and only later change is applied. The start phases therefore choose the rest
        // point on the curve rather than shifting the base.
        Vector2 target = currentOffset - _initialOffset;

        // Any anchoredPosition set from elsewhere is overwritten every frame; call
        // RebaseToCurrentPosition to keep it.
        _rect.anchoredPosition = _basePosition + target;

        // --- naklaneni (tilt) ---
        if (angleTiltEnabled)
        {
            // Measured from the last SetAngleTiltEnabled call. If that was never called, the start
            // time is still 0 and this counts from the start of play.
            float at = Time.time - _angleTiltStartTime;

            float currentOffsetAngle = DemoEasing.Evaluate(
                angleTiltMode, at, angleTiltFrequency, angleTiltAmplitudeDegrees, 0f);

            if (!_angleTiltInitialCaptured)
            {
                _angleTiltInitialOffset = currentOffsetAngle;
                _angleTiltInitialCaptured = true;
            }

            // Relative to the first evaluated angle, so the tilt always begins at 0 degrees. The
            // assignment below also resets X and Y rotation to 0.
            float targetZAngle = currentOffsetAngle - _angleTiltInitialOffset;

            // Menime jen lokalni rotaci kolem osy Z tohoto prvku, rodice zustavaji beze zmeny.
            _rect.localEulerAngles = new Vector3(0f, 0f, targetZAngle);
        }
    }

    private Vector2 ComputeSineBounceOffset(float t)
    {
        // verticalStartPhase/horizontalStartPhase posouvaji bod krivky, ze ktereho pohyb vychazi -
        // nemeni RYCHLOST pruchodu. Hodnota 0 zachovava puvodni chovani.
        // --- svisla slozka ---
        float y = DemoEasing.Evaluate(verticalMode, t, verticalFrequency, verticalAmplitude, verticalPhase + verticalStartPhase);
        // --- vodorovna slozka ---
        float x = horizontalEnabled
            ? DemoEasing.Evaluate(DemoEasing.WaveMode.Sine, t, horizontalFrequency, horizontalAmplitude, horizontalPhase + horizontalStartPhase)
            : 0f;
        return new Vector2(x, y);
    }

    private Vector2 ComputeLemniscateOffset(float t)
    {
        // Wraps to 0..1 of one loop. Example: t = 2 s, speed 0.35, start 0.25 gives 0.95.
        float phase = Mathf.Repeat(t * lemniscateSpeed + lemniscateStartPhase, 1f);
        // The easing curve should return 0 at 0 and 1 at 1, or values a whole number apart.
        // Otherwise the point jumps when the phase wraps.
        float eased = lemniscateEasing.Evaluate(phase);

        // Lemniscate (lezata osmicka): x = a*cos(u)/(1+sin^2(u)), y = b*sin(u)*cos(u)/(1+sin^2(u))
        // kde u = eased * 2 * pi. Drzi se ve vlastnich mezich bez ohledu na amplitudy nastavene u horizontal<->vertikal.
        float u = eased * Mathf.PI * 2f;
        float su = Mathf.Sin(u);
        float cu = Mathf.Cos(u);
        // The denominator is always between 1 and 2, so it never divides by zero.
        float denom = 1f + su * su;

        // x reaches +lemniscateWidth at u = 0 and -lemniscateWidth at u = pi. The whole figure is
        // therefore twice the width across, 440 px by default.
        float x = lemniscateWidth * cu / denom;
        // y peaks at about 0.354 times the height, so the default 90 gives roughly ±32 px. With
        // linear easing, phase 0.25 gives u = pi/2, where x and y are both 0 at the crossing
        // point.
        float y = lemniscateHeight * su * cu / denom;

        return new Vector2(x, y);
    }
}
