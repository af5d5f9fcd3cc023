/*
 * Starts the VICE emulator bundled under StreamingAssets with a game file, then quits the
 * application. Launch resolves both paths against Application.streamingAssetsPath. If either file
 * is missing it logs an error and returns false without quitting. Once it reaches the start
 * attempt, the application quits whether or not the process started.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

/// <summary>
/// Spusti emulator VICE s prislusnou hrou + parametry a pote ukonci aplikaci.
/// </summary>
public static class ViceLauncher
{
    // distribuce VICE (GTK3VICE) ve StreamingAssets
    const string ViceExeRelative = @"GTK3VICE-3.10-win64\bin\x64sc.exe";

    /// <summary>
    /// gameFileRelative - soubor ve Assets/StreamingAssets (napr. "vice/games/demo.d64").
    /// </summary>
    public static bool Launch(string gameFileRelative, string extraArgs = "-VICIIfull -autostart")
    {
        string fullPath = Path.Combine(Application.streamingAssetsPath, ViceExeRelative);
        string gamePath = Path.Combine(Application.streamingAssetsPath, gameFileRelative);
        if (!File.Exists(fullPath))
        {
            UnityEngine.Debug.LogError("[ViceLauncher] VICE nenalezeno na ceste: " + fullPath
                                       + "\nZkontroluj, ze slozka StreamingAssets/vice obsahuje celou VICE distribuci.");
            return false;
        }
        if (!File.Exists(gamePath))
        {
            UnityEngine.Debug.LogError("[ViceLauncher] Herni soubor nenalezen: " + gamePath);
            return false;
        }
        // The game path is quoted so a path with spaces stays one argument. With the default
        // extraArgs the arguments are -VICIIfull -autostart followed by the quoted path. The
        // emulator runs from its own bin folder.
        ProcessStartInfo psi = new ProcessStartInfo
        {
            FileName = fullPath,
            Arguments = extraArgs + " \"" + gamePath + "\"",
            WorkingDirectory = Path.GetDirectoryName(fullPath),
            UseShellExecute = false,
        };
        try
        {
            Process.Start(psi);
            UnityEngine.Debug.Log("[ViceLauncher] Spusteno: " + gamePath);
            return true;
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError("[ViceLauncher] Nepodarilo se spustit VICE: " + ex.Message);
            return false;
        }
        finally
        {
            // Runs after both the successful return and the caught exception, so the true or false
            // result is handed back while the application is already asked to quit.
            Application.Quit();
        }
    }
}
