using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Barevni efekty pro libovolny UI objekt (napr. "JACKPOT!" napis v bonusu) - bez dalsich asset souboru,
/// cista matematika v Update():
///  - Pulse: nekonecne blikani (klidova barva <-> Flash Color) v nastavitelnem intervalu - "flash flash flash".
///  - Continuous: plynule prelivani VSECH barev RGB (HSV kolo).
/// Mode se da nastavit rovnou v Inspectoru NEBO pres SetMode*() metody (pro volani z jine logiky /
/// UI Button / event). Na objektu musi byt komponenta Graphic (napr. Image nebo Text), jejiz barva se meni.
/// </summary>
[RequireComponent(typeof(Graphic))]
public class FlashColor : MonoBehaviour
{
    public enum Mode { Off, Pulse, ContinuousRainbow }

    [SerializeField] private Mode mode = Mode.Pulse;

    [Header("Pulse - casovani")]
    [Tooltip("Barva, do ktere se ma blyknout (napr. bila pro klasicky 'flash').")]
    [SerializeField] private Color flashColor = Color.white;
    [Tooltip("Jak dlouho (v sekundach) objekt zustane v klidu mezi jednotlivymi blesky.")]
    [SerializeField] private float intervalBetweenFlashes = 2f;
    [Tooltip("Jak dlouho trva prechod z klidove barvy do Flash Color.")]
    [SerializeField] private float flashInDuration = 0.08f;
    [Tooltip("Jak dlouho trva navrat z Flash Color zpet do klidove barvy.")]
    [SerializeField] private float flashOutDuration = 0.25f;
    [Tooltip("POZOR: pokud objekt uz MA barvu stejnou jako Flash Color (typicky bila Image na bilem spritu), blesk NEBUDE videt - neni kam 'blyknout'. Zaskrtni a nastav vlastni klidovou barvu odlisnou od Flash Color.")]
    [SerializeField] private bool useCustomRestColor;
    [SerializeField] private Color customRestColor = new Color(0.6f, 0.6f, 0.6f, 1f);

    [Header("Continuous Rainbow")]
    [SerializeField] private float rainbowSpeed = 1f;
    [SerializeField][Range(0f, 1f)] private float rainbowSaturation = 1f;
    [SerializeField][Range(0f, 1f)] private float rainbowValue = 1f;

    private Graphic _graphic;
    private Color _restColor;
    private enum PulseState { Waiting, FlashingIn, FlashingOut }
    private PulseState _pulseState;
    private float _stateTimer;

    private void Awake()
    {
        _graphic = GetComponent<Graphic>();
        // The rest colour is taken once here. A colour set later from outside is picked up only
        // through RebaseRestColor.
        _restColor = useCustomRestColor ? customRestColor : _graphic.color;
        if (useCustomRestColor) _graphic.color = _restColor;
        _pulseState = PulseState.Waiting;
    }

    /// <summary>Pojistka - kdyby se barva objektu zmenila mimo tento skript, prevezme ji jako novou klidovou barvu.</summary>
    public void RebaseRestColor() => _restColor = _graphic.color;

    /// <summary>Prepne efekt na zadany Mode - pro volani z UI Button / Event / jine logiky.</summary>
    public void SetMode(Mode m) => mode = m;
    public void SetPulseMode() => mode = Mode.Pulse;
    public void SetRainbowMode() => mode = Mode.ContinuousRainbow;
    public void SetOff() => mode = Mode.Off;

    private void Update()
    {
        // Off leaves the last applied colour on the graphic. It does not restore the rest colour.
        if (_graphic == null || mode == Mode.Off) return;

        switch (mode)
        {
            case Mode.Pulse: UpdatePulse(); break;
            case Mode.ContinuousRainbow:
                // Repeat wraps the hue into 0..1. At rainbowSpeed 1 the full wheel takes 1 s, at
                // 0.5 it takes 2 s. It is based on Time.time, so objects with the same speed show
                // the same hue.
                float hue = Mathf.Repeat(Time.time * rainbowSpeed, 1f);
                _graphic.color = Color.HSVToRGB(hue, rainbowSaturation, rainbowValue);
                break;
        }
    }

    // Stavovy automat: Waiting (_restColor) -> FlashingIn (lerp do flashColor) -> FlashingOut (lerp zpet) -> Waiting.
    private void UpdatePulse()
    {
        // Switching modes leaves _pulseState and _stateTimer untouched, so Pulse resumes mid-cycle
        // when selected again.
        _stateTimer += Time.deltaTime;

        switch (_pulseState)
        {
            case PulseState.Waiting:
                // Waiting writes the rest colour every frame, so returning from rainbow to Pulse
                // restores it.
                _graphic.color = _restColor;
                if (_stateTimer >= intervalBetweenFlashes)
                {
                    _pulseState = PulseState.FlashingIn;
                    _stateTimer = 0f;
                }
                break;
            case PulseState.FlashingIn:
                // The 0.001 floor avoids dividing by zero when a duration is 0. The phase then
                // finishes in a single frame.
                float tIn = Mathf.Clamp01(_stateTimer / Mathf.Max(flashInDuration, 0.001f));
                _graphic.color = Color.Lerp(_restColor, flashColor, tIn);
                // Time past the end of the phase is discarded, because the next state starts its
                // timer from 0.
                if (tIn >= 1f)
                {
                    _pulseState = PulseState.FlashingOut;
                    _stateTimer = 0f;
                }
                break;
            case PulseState.FlashingOut:
                float tOut = Mathf.Clamp01(_stateTimer / Mathf.Max(flashOutDuration, 0.001f));
                _graphic.color = Color.Lerp(flashColor, _restColor, tOut);
                if (tOut >= 1f)
                {
                    _pulseState = PulseState.Waiting;
                    _stateTimer = 0f;
                }
                break;
        }
    }
}
