/*
 * Checks PerformanceSettings and the static ViceLauncher against global engine state and files
 * under streamingAssetsPath. The settings test first seeds the opposite values, so every applied
 * value is visible, then toggles the setters. The launcher tests install a game via Scene, call
 * Launch, and check the log, the argument file that appears after a start, and whether engine time
 * keeps advancing.
 */
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class SystemTests : DemoTest
{
    [Fact]
    public void PerformanceSettings_applies_vsync_and_frame_rate_and_confines_the_hidden_cursor()
    {
        // These values all differ from the expected ones, so the assertion after Load proves the
        // component set them.
        QualitySettings.vSyncCount = 2;
        Application.targetFrameRate = 99;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        var settings = Load(Create<PerformanceSettings>());
        Assert.Equal((1, -1, CursorLockMode.Confined, false), (QualitySettings.vSyncCount, Application.targetFrameRate, Cursor.lockState, Cursor.visible));
        Assert.Contains("[Log] [PerformanceSettings] Aplikovano: QualitySettings.vSyncCount=1, Application.targetFrameRate=-1", Log);

        // VSync and the target frame rate exclude each other: turning vsync back on resets the
        // frame rate to -1, even after 30 was set.
        settings.SetVSync(false);
        Assert.Equal((0, -1), (QualitySettings.vSyncCount, Application.targetFrameRate));
        settings.SetTargetFrameRate(30);
        Assert.Equal((0, 30), (QualitySettings.vSyncCount, Application.targetFrameRate));
        settings.SetVSync(true);
        Assert.Equal((1, -1), (QualitySettings.vSyncCount, Application.targetFrameRate));
    }

    [Fact]
    public void ViceLauncher_starts_the_emulator_with_the_game_in_its_folder_and_quits()
    {
        string game = Scene.InstallVice("vice/games/demo.d64");
        string argsFile = Path.Combine(Application.streamingAssetsPath, "vice-args.txt");

        Assert.True(ViceLauncher.Launch("vice/games/demo.d64"));
        Assert.Contains("[Log] [ViceLauncher] Spusteno: " + game, Log);
        Engine.Run(5);
        // Time stays at 0 over five frames after a successful launch, which is consistent with the
        // launch quitting the application.
        Assert.Equal(0f, Time.time);

        // The argument file appears asynchronously, so this polls up to 100 times at 50 ms, about
        // 5 s, before reading it.
        for (int i = 0; i < 100 && !File.Exists(argsFile); i++) Thread.Sleep(50);
        // The arguments are the two flags followed by the game's full installed path.
        Assert.Equal(new[] { "-VICIIfull", "-autostart", game }, File.ReadAllLines(argsFile));
    }

    [Fact]
    public void ViceLauncher_without_the_emulator_or_the_game_logs_its_error_and_does_not_quit()
    {
        string game = Scene.InstallVice("vice/games/demo.d64");
        File.Delete(game);
        // A missing game is reported first, before the executable is checked.
        Assert.False(ViceLauncher.Launch("vice/games/demo.d64"));
        Assert.Contains("[Error] [ViceLauncher] Herni soubor nenalezen: " + game, Log);

        File.Delete(Path.Combine(Application.streamingAssetsPath, @"GTK3VICE-3.10-win64\bin\x64sc.exe"));
        Assert.False(ViceLauncher.Launch("vice/games/demo.d64"));
        Assert.Contains("[Error] [ViceLauncher] VICE nenalezeno na ceste: ", Log);

        Engine.Run(5);
        // Five 0.02 s frames give 0.1, so failed launches do not quit.
        Assert.Equal(0.1f, Time.time);
    }
}
