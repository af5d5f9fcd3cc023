using UnityEngine;

/// <summary>
/// Jeden zdroj pravdy pro FPS a VSync: wrapper pro QualitySettings.vSyncCount a Application.targetFrameRate.
/// Pri startu navic uzamkne kurzor do okna hry a skryje ho.
/// </summary>
public class PerformanceSettings : MonoBehaviour
{
    [Header("VSync")]
    [SerializeField] private bool enableVSync = true;

    [Header("Vlastni FPS limit (funguje jen kdyz je VSync VYPNUTY)")]
    [SerializeField] private bool useCustomFrameRate;
    [SerializeField] private int targetFrameRate = 60;

    private void Awake()
    {
        Apply();
        // Confined keeps the cursor inside the game window, and the cursor is also hidden.
        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = false;
    }

    /// <summary>Aplikuje nastaveni na hru (VSync + FPS limit) a vypise je do logu. Volej kdyz se zmeni
    /// cokoliv v Inspectoru za behu hry (pri startu se vola automaticky z Awake).</summary>
    public void Apply()
    {
        // With vSyncCount 1, Unity ignores targetFrameRate on most platforms. That is why the
        // custom limit is applied only when VSync is off.
        QualitySettings.vSyncCount = enableVSync ? 1 : 0;

        if (!enableVSync && useCustomFrameRate)
            Application.targetFrameRate = targetFrameRate;
        else if (enableVSync)
            Application.targetFrameRate = -1;     // VSync ridi limit sam
        else
        {
            // Bez VSync a bez vlastniho limitu - vychozi chovani platformy.
            Application.targetFrameRate = -1;
        }

        Debug.Log($"[{nameof(PerformanceSettings)}] Aplikovano: QualitySettings.vSyncCount=" +
            $"{QualitySettings.vSyncCount}, Application.targetFrameRate={Application.targetFrameRate}, " +
            $"aktualni Screen.currentResolution.refreshRateRatio={Screen.currentResolution.refreshRateRatio.value:F1}Hz, " +
            $"fullScreenMode={Screen.fullScreenMode}");
    }

    public void SetVSync(bool enabled) { enableVSync = enabled; Apply(); }

    public void SetTargetFrameRate(int fps)
    {
        targetFrameRate = fps;
        // This turns the custom limit on, but it has no effect while VSync is enabled.
        useCustomFrameRate = true;
        Apply();
    }
}
