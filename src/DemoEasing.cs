using UnityEngine;

/// <summary>
/// Spolecne vlnove krivky pro demo efekty (BouncyRect, StarField, WaveText).
/// frequency = kolikrat za sekundu, phase = posun v cyklech (0..1 = jeden cyklus),
/// amplitude = vychylka v pixelech (nebo stupnich u naklaneni).
/// </summary>
public static class DemoEasing
{
    public enum WaveMode
    {
        /// <summary>Sinusovka - plynule nahoru a dolu kolem nuly.</summary>
        Sine,
        /// <summary>Skakajici micek - jeden "hop" za cyklus, nikdy pod nulou.</summary>
        Bounce,
    }

    public static float Evaluate(WaveMode mode, float t, float frequency, float amplitude, float phase)
    {
        float cycles = t * frequency + phase;
        switch (mode)
        {
            case WaveMode.Bounce:
                return amplitude * Mathf.Abs(Mathf.Sin(cycles * Mathf.PI));
            default:
                return amplitude * Mathf.Sin(cycles * Mathf.PI * 2f);
        }
    }
}
