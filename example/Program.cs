// Ukazkova scena dema: dela praci enginu (stand-in ve stubs/UnityEngine) - vytvori Canvas a objekty se skripty,
// nastavi jejich pole, pousti snimky s pevnym krokem, vola to, co by volal jiny skript nebo UnityEvent,
// a vypise, co ktera cast udelala.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>Co dela nahrani sceny: Canvas 1920x1080, objekty pod nim a VICE ve StreamingAssets.</summary>
public static class Scene
{
    /// <summary>
    /// Every object Main builds is parented to the transform returned here, so this Canvas is the
    /// root of the whole scene.
    /// </summary>
    public static Transform CreateCanvas()
    {
        // In Unity, listing RectTransform here makes transform a RectTransform; the cast on the
        // next line relies on that and would throw InvalidCastException otherwise.
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
        return canvas.transform;
    }

    /// <summary>Neaktivni UI objekt s komponentami: pole se nastavi pred Awake, pak SetActive(true).</summary>
    public static GameObject Create(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        // Deactivated before any component is added, so in Unity none of them runs Awake or
        // OnEnable until the caller activates the object; Main uses that gap to set fields with
        // Engine.Set.
        go.SetActive(false);
        // Passing false for worldPositionStays keeps the local position and size as set, rather
        // than adjusting them to keep the world placement.
        go.transform.SetParent(parent, false);
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>Da stand-in VICE (s run bitem) presne tam, kde ho ViceLauncher hleda, a vedle prazdnou hru.</summary>
    public static string InstallVice(string gameFileRelative)
    {
        string exe = Path.Combine(Application.streamingAssetsPath, @"GTK3VICE-3.10-win64\bin\x64sc.exe");
        // The overwrite flag lets the install run again over an earlier copy; the source is the
        // file vice/x64sc next to the program's binaries.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "vice", "x64sc"), exe, true);
        // Gives the owner read, write and execute rights so the copied file can be started as a
        // process.
        File.SetUnixFileMode(exe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        string game = Path.Combine(Application.streamingAssetsPath, gameFileRelative);
        // For "vice/games/demo.d64" this creates the vice/games folder, because WriteAllBytes does
        // not create missing directories.
        Directory.CreateDirectory(Path.GetDirectoryName(game));
        // Writes a zero-byte file, replacing any file already there.
        File.WriteAllBytes(game, new byte[0]);
        // Removes the arguments file left by an earlier run, so Main's wait loop only sees a file
        // written after this launch; File.Delete does nothing when the file is missing.
        File.Delete(Path.Combine(Application.streamingAssetsPath, "vice-args.txt"));
        return game;
    }
}

public static class Program
{
    /// <summary>
    /// Prefixes each line with the simulated Time.time to two decimals, e.g. "[t=1.08s] WaveText:
    /// ...", which places each message in the frame sequence.
    /// </summary>
    private static void Say(string part, string what) => Console.WriteLine($"[t={Time.time:F2}s] {part}: {what}");

    /// <summary>
    /// Builds and activates the objects, then alternates Engine.Run with Report in runs of 65, 130,
    /// 85 and 110 frames, calling the effects' public methods between runs, and ends with the
    /// emulator launch and a last run of 100 frames.
    /// </summary>
    public static void Main()
    {
        Transform canvas = Scene.CreateCanvas();

        GameObject perf = Scene.Create("Performance", canvas, typeof(PerformanceSettings));
        perf.SetActive(true);
        // Read after activation, so the values printed are whatever PerformanceSettings set when
        // it started.
        Say("PerformanceSettings", $"vSyncCount={QualitySettings.vSyncCount}, targetFrameRate={Application.targetFrameRate}, cursor {Cursor.lockState}, visible={Cursor.visible}");

        GameObject musicGo = Scene.Create("Music", canvas, typeof(AudioSource), typeof(MusicPlayer));
        var music = musicGo.GetComponent<MusicPlayer>();
        // Clip length is samples divided by frequency: 44100 * 2 samples at 44100 Hz gives 2 s, so
        // the three clips last 2 s, 3 s and 1 s.
        Engine.Set(music, "playlist", new List<AudioClip>
        {
            AudioClip.Create("intro", 44100 * 2, 2, 44100, false),
            AudioClip.Create("main", 44100 * 3, 2, 44100, false),
            AudioClip.Create("outro", 44100 * 1, 2, 44100, false),
        });
        // Activated only after the playlist is set, so the list is in place when the component
        // starts.
        musicGo.SetActive(true);
        var audio = musicGo.GetComponent<AudioSource>();

        GameObject starsGo = Scene.Create("Stars", canvas, typeof(CanvasRenderer), typeof(StarField));
        Engine.Set(starsGo.GetComponent<StarField>(), "starCount", 120);
        starsGo.SetActive(true);
        var stars = starsGo.GetComponent<StarField>();

        GameObject barsGo = Scene.Create("CopperBars", canvas, typeof(CopperBars));
        barsGo.SetActive(true);

        GameObject fireGo = Scene.Create("Fire", canvas, typeof(RawImage), typeof(FireEffect));
        fireGo.SetActive(true);
        var fire = fireGo.GetComponent<FireEffect>();
        // Cast once after activation; every Report reads this same Texture2D instance.
        var fireTexture = (Texture2D)fireGo.GetComponent<RawImage>().texture;

        GameObject logo = Scene.Create("Logo", canvas, typeof(Image), typeof(BouncyRect), typeof(FlashColor));
        var logoRect = (RectTransform)logo.transform;
        // Set while the object is inactive, so the logo starts from (0, 300) when BouncyRect
        // starts.
        logoRect.anchoredPosition = new Vector2(0f, 300f);
        Engine.Set(logo.GetComponent<FlashColor>(), "useCustomRestColor", true);
        logo.SetActive(true);
        var flash = logo.GetComponent<FlashColor>();
        var logoImage = logo.GetComponent<Image>();

        // Zprava je ve scene vypnuta - zobrazi ji az EntranceEffect.PlayIn.
        GameObject message = Scene.Create("Message", canvas, typeof(EntranceEffect));
        ((RectTransform)message.transform).anchoredPosition = new Vector2(0f, -200f);
        // This object is never activated here; only the coroutine started from the trigger's
        // listener shows it.
        var entrance = message.GetComponent<EntranceEffect>();

        GameObject scroll = Scene.Create("ScrollText", canvas, typeof(TMP_Text), typeof(WaveText));
        Engine.Set(scroll.GetComponent<WaveText>(), "loadFromFile", true);
        scroll.SetActive(true);
        var scrollRect = (RectTransform)scroll.transform;
        var wave = scroll.GetComponent<WaveText>();
        // Needs the loaded text to have at least 15 characters, or Substring throws
        // ArgumentOutOfRangeException.
        Say("WaveText", $"'{scroll.GetComponent<TMP_Text>().text.Substring(0, 15)}...' ({scrollRect.sizeDelta.x:F0}px) starts at x={scrollRect.anchoredPosition.x:F0}");

        // Kdyz scroll text dojede na x=2000, zprava prijede a logo prepne na duhu - jako UnityEvent v Inspectoru.
        GameObject triggerGo = Scene.Create("Trigger", canvas, typeof(PositionEventTrigger));
        var trigger = triggerGo.GetComponent<PositionEventTrigger>();
        var onTrigger = new UnityEvent();
        onTrigger.AddListener(() =>
        {
            Say("PositionEventTrigger", $"scroll text crossed x=2000 (x={scrollRect.anchoredPosition.x:F0})");
            // The trigger's component hosts the coroutine because the message object is still
            // inactive, and in Unity a coroutine cannot be started on an inactive object.
            trigger.StartCoroutine(entrance.PlayIn());
            flash.SetRainbowMode();
        });
        // Target and events are set before activation, so the trigger has them from its first
        // frame.
        Engine.Set(trigger, "target", scrollRect);
        Engine.Set(trigger, "events", new[] { new PositionEventTrigger.PositionTrigger { triggerX = 2000f, onTrigger = onTrigger, label = "zprava" } });
        triggerGo.SetActive(true);

        Engine.Run(65);
        Report();
        Engine.Run(130);
        Report();

        // These calls happen between frames, so the next Engine.Run is the first to show their
        // effects.
        logo.GetComponent<BouncyRect>().SetAngleTiltEnabled(true);
        stars.SetAngleBounceEnabled(true);
        stars.AddSpeed(200f);
        wave.SetSelfWarp(true);
        fire.Extinguish(1f);
        music.PlayNext();
        Say("Calls", "tilt on, star bounce on, +200 star speed, self warp on, fire extinguish over 1 s, next track");
        Engine.Run(85);
        Report();

        // Started on the trigger as well, the same host as PlayIn.
        trigger.StartCoroutine(entrance.PlayOut());
        fire.Reignite(1f);
        Engine.Run(110);
        Report();

        Scene.InstallVice("vice/games/demo.d64");
        bool started = ViceLauncher.Launch("vice/games/demo.d64");
        string argsFile = Path.Combine(Application.streamingAssetsPath, "vice-args.txt");
        // Polls at most 100 times with 50 ms sleeps, about 5 s, because the file appears only once
        // the launched program writes it.
        for (int i = 0; i < 100 && !File.Exists(argsFile); i++) Thread.Sleep(50);
        // Joins the file's lines with " | ", or shows "(none)" if the file never appeared within
        // the wait.
        string args = File.Exists(argsFile) ? string.Join(" | ", File.ReadAllLines(argsFile)) : "(none)";
        Say("ViceLauncher", $"Launch -> {started}, emulator got: {args}");
        float before = Time.time;
        Engine.Run(100);
        // Elapsed simulated time divided by the step gives the number of frames run; rounding
        // absorbs float error from summing steps, e.g. 37 steps summing to 36.9999 give 37.
        Say("Application.Quit", $"frame loop ended, {Mathf.RoundToInt((Time.time - before) / Engine.Step)} frames ran after the launch");

        void Report()
        {
            Say("BouncyRect", $"logo at {logoRect.anchoredPosition}, tilt {logoRect.localEulerAngles.z:F1} deg");
            Say("FlashColor", $"logo colour {logoImage.color}");
            // GetChild(0) throws if CopperBars has not created any child bars.
            Transform bar0 = barsGo.transform.GetChild(0);
            Say("CopperBars", $"{barsGo.transform.childCount} bars, {bar0.name} at y={((RectTransform)bar0).anchoredPosition.y:F1}, colour {bar0.GetComponent<Image>().color}");
            // Counts pixels with nonzero alpha out of width * height; GetPixels32 returns a copy,
            // so counting leaves the texture unchanged.
            Say("FireEffect", $"{fireTexture.GetPixels32().Count(p => p.a > 0)} of {fireTexture.width * fireTexture.height} pixels burning");
            // populatedMesh stays null until the Graphic has been rebuilt once, and this line
            // would then throw a NullReferenceException.
            Say("StarField", $"{stars.populatedMesh.currentVertCount / 4} star quads, {stars.populatedMesh.currentIndexCount / 3} triangles");
            Say("WaveText", $"scroll text at x={scrollRect.anchoredPosition.x:F0}");
            // The message is created without a CanvasGroup, so until one is added this gives null
            // and the alpha shown falls back to 0.
            var group = message.GetComponent<CanvasGroup>();
            Say("EntranceEffect", $"message active={message.activeSelf}, at {((RectTransform)message.transform).anchoredPosition}, alpha={(group != null ? group.alpha : 0f):F2}");
            // The null-conditional prints an empty name while no clip is assigned.
            Say("MusicPlayer", $"playing '{audio.clip?.name}' = {audio.isPlaying}, volume {audio.volume:F1}");
        }
    }
}
