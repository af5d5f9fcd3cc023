using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prehrava playlist z Inspectoru: spusti se automaticky pri startu, po dohrani skladby automaticky
/// preskoci na dalsi, dokud je "Play Next Song" zaskrtnuty (zrusi se odskrtnutim). Lze ovladat i ze skriptu
/// metodami (Stop, Pause, Resume, PlayNext, SetVolume...).
/// Mp3 soubory se do playlistu staci pretahnout (do Project okna Unity) - importuji se automaticky jako AudioClip.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicPlayer : MonoBehaviour
{
    [Header("Playlist")]
    [Tooltip("Seznam skladeb - poradi urcuje poradi prehravani. Mp3 soubory staci pretahnout do Unity, importuji se automaticky jako AudioClip.")]
    [SerializeField] private List<AudioClip> playlist = new List<AudioClip>();

    [Header("Chovani")]
    [SerializeField] private bool playOnStart = true;
    [SerializeField] private bool playNextSong = true;
    [SerializeField] private bool loopPlaylist = true;
    [Tooltip("Misto poradi ze seznamu hraje nahodne (porad ale bez opakovani stejne skladby hned po sobe).")]
    [SerializeField] private bool shuffle;
    [SerializeField][Range(0f, 1f)] private float volume = 0.7f;

    private AudioSource _source;
    private int _currentIndex = -1;
    private bool _paused;

    private void Awake()
    {
        _source = GetComponent<AudioSource>();
        // Looping stays off because the end of a track is detected by isPlaying turning false.
        _source.loop = false;
        _source.playOnAwake = false;
        _source.volume = volume;

        if (playlist.Count == 0)
            Debug.LogWarning($"[{nameof(MusicPlayer)}] Playlist je prazdny - pridej AudioClipy (mp3 soubory) " +
                             "do seznamu v Inspectoru.");
    }

    private void Start()
    {
        if (playOnStart && playlist.Count > 0)
            PlayTrack(0);
    }

    /// <summary>Hlida konec skladby - jakmile zdroj prestane hrat, pusti dalsi skladbu.</summary>
    private void Update()
    {
        if (_currentIndex < 0 || playlist.Count == 0 || _paused) return;
        // _paused is checked above this line because a paused source reports isPlaying false.
        // Without that check, Pause would skip to the next track.
        if (_source.isPlaying) return;
        // Skladba dohrala -> rovnou na dalsi.
        PlayNext();
    }

    /// <summary>Prehraje skladbu s danym indexem z playlistu.</summary>
    public void PlayTrack(int index)
    {
        if (playlist.Count == 0) return;
        // The double modulo handles negative input. With 5 tracks, -1 becomes 4 and 7 becomes 2.
        _currentIndex = ((index % playlist.Count) + playlist.Count) % playlist.Count;   // wrap na 0..count-1
        _source.clip = playlist[_currentIndex];
        _paused = false;
        _source.Play();
    }

    /// <summary>Skoci na dalsi skladbu - respektuje shuffle (nahodne, ale bez opakovani predchozi skladby).</summary>
    public void PlayNext()
    {
        if (playlist.Count == 0 || !playNextSong) return;

        int next;
        if (shuffle && playlist.Count > 1)
        {
            // Runs only with at least two tracks, otherwise this loop could never exit. After Stop
            // (_currentIndex -1) any track qualifies.
            do { next = Random.Range(0, playlist.Count); } while (next == _currentIndex);
        }
        else
        {
            next = _currentIndex + 1;
            if (next >= playlist.Count)
            {
                // Index -1 makes Update stop polling. A later PlayNext starts again from track 0.
                if (!loopPlaylist) { _currentIndex = -1; return; }
                next = 0;
            }
        }
        PlayTrack(next);
    }

    /// <summary>Prehraje predchozi skladbu (z prvni skoci na posledni).</summary>
    public void PlayPrevious()
    {
        if (playlist.Count == 0) return;
        int prev = _currentIndex - 1;
        // After Stop, index -1 gives prev = -2, which also selects the last track.
        if (prev < 0) prev = playlist.Count - 1;
        PlayTrack(prev);
    }

    /// <summary>Zastavi hudbu uplne a "zapomene" frontu (dalsi PlayNext spusti skladbu z indexu 0).</summary>
    public void Stop()
    {
        _source.Stop();
        _paused = false;
        _currentIndex = -1;
    }

    public void Pause() { _paused = true; _source.Pause(); }
    public void Resume() { _paused = false; _source.UnPause(); }

    /// <summary>
    /// The null check covers calls made before Awake has set _source.
    /// </summary>
    public void SetVolume(float v) { volume = Mathf.Clamp01(v); if (_source != null) _source.volume = volume; }
    public void SetShuffle(bool enabled) => shuffle = enabled;
    public void SetLoopPlaylist(bool enabled) => loopPlaylist = enabled;
}
