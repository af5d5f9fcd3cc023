/*
 * Runs a MusicPlayer on its own AudioSource one engine frame at a time and checks which clip plays
 * and for how many frames. Player builds the component with a fixed three-clip playlist plus any
 * overridden fields. Listen merges the per-frame readings into runs, and each test compares those
 * runs to an expected sequence. Clip lengths are chosen so a run's length identifies the track: at
 * 0.02 s per frame, A and C last 6 frames and B lasts 11.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MusicPlayerTests : DemoTest
{
    // 0.11 s = 6 snimku po 0.02 s, 0.21 s = 11 snimku.
    private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 2, 44100, false);

    private MusicPlayer Player(params (string, object)[] fields)
    {
        var playlist = new List<AudioClip> { Clip("A", 0.11f), Clip("B", 0.21f), Clip("C", 0.11f) };
        // The playlist is always passed along with the caller's fields, so the shuffle and
        // empty-playlist tests call Load directly when they need another playlist or none.
        return Load(Create<MusicPlayer>(typeof(AudioSource)), fields.Append(("playlist", playlist)).ToArray());
    }

    // Po sobe jdouci useky hrani: (skladba, pocet snimku).
    private static List<(string, int)> Listen(AudioSource source, int frames)
    {
        var runs = new List<(string, int)>();
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
            // Silent frames are skipped, so a gap between tracks neither splits nor adds a run,
            // and a player that has stopped just produces no further runs.
            if (!source.isPlaying) continue;
            // A frame on the same clip name as the last run extends that run (^1 indexes from the
            // end). For example, A, A, B gives [(A,2),(B,1)], so a track replayed right after
            // itself would show up as one doubled run.
            if (runs.Count > 0 && runs[^1].Item1 == source.clip.name) runs[^1] = (source.clip.name, runs[^1].Item2 + 1);
            else runs.Add((source.clip.name, 1));
        }
        return runs;
    }

    [Fact]
    public void MusicPlayer_plays_the_playlist_from_the_start_track_after_track_and_loops()
    {
        var source = Player().GetComponent<AudioSource>();
        // Nothing is playing at load, so playback only begins once frames run.
        Assert.False(source.isPlaying);
        Assert.Equal(0.7f, source.volume);

        // The five runs add up to 6+11+6+6+11 = 40, so every one of the 40 frames plays. The
        // second A proves the playlist loops back to the first track.
        Assert.Equal(new[] { ("A", 6), ("B", 11), ("C", 6), ("A", 6), ("B", 11) }, Listen(source, 40));
    }

    [Fact]
    public void MusicPlayer_stops_after_the_last_track_without_loop_and_after_the_current_one_without_play_next()
    {
        var source = Player(("loopPlaylist", false)).GetComponent<AudioSource>();
        Assert.Equal(new[] { ("A", 6), ("B", 11), ("C", 6) }, Listen(source, 60));

        source = Player(("playNextSong", false)).GetComponent<AudioSource>();
        // With playNextSong off, playback ends after the first track even though looping is still
        // on.
        Assert.Equal(new[] { ("A", 6) }, Listen(source, 60));
    }

    [Fact]
    public void MusicPlayer_shuffle_never_plays_the_same_track_twice_in_a_row()
    {
        var playlist = new List<AudioClip> { Clip("A", 0.11f), Clip("B", 0.11f), Clip("C", 0.11f) };
        var source = Load(Create<MusicPlayer>(typeof(AudioSource)), ("playlist", playlist), ("shuffle", true)).GetComponent<AudioSource>();

        var runs = Listen(source, 600);

        // Every run except the possibly truncated last one must be exactly 6 frames. Two equal
        // tracks in a row would merge into a 12-frame run.
        Assert.All(runs.Take(runs.Count - 1), r => Assert.Equal(6, r.Item2));
        // All three tracks must appear, so shuffle does not settle on a subset.
        Assert.Equal(3, runs.Select(r => r.Item1).Distinct().Count());
    }

    [Fact]
    public void MusicPlayer_controls_wrap_go_back_pause_resume_stop_and_clamp_the_volume()
    {
        var player = Player(("playOnStart", false));
        var source = player.GetComponent<AudioSource>();
        Engine.Frame();
        Assert.False(source.isPlaying);

        // Index -1 wraps to the last track, and 4 wraps to 4 mod 3 = 1, which is B.
        player.PlayTrack(-1);
        Assert.Equal("C", source.clip.name);
        player.PlayTrack(4);
        Assert.Equal("B", source.clip.name);
        player.PlayTrack(0);
        // Going back from index 0 wraps to C, and going back again gives B.
        player.PlayPrevious();
        Assert.Equal("C", source.clip.name);
        player.PlayPrevious();
        Assert.Equal("B", source.clip.name);

        Engine.Run(3);
        player.Pause();
        Engine.Run(50);
        Assert.Equal("B", source.clip.name);
        Assert.False(source.isPlaying);
        // Resume continues B instead of restarting it: only 7 more frames of B play, not a full
        // 11, and then C follows.
        player.Resume();
        Assert.Equal(new[] { ("B", 7), ("C", 3) }, Listen(source, 10));

        player.Stop();
        Engine.Run(10);
        Assert.False(source.isPlaying);
        // After Stop, PlayNext starts A and it plays at once, without waiting for a frame.
        player.PlayNext();
        Assert.Equal("A", source.clip.name);
        Assert.True(source.isPlaying);

        // SetVolume clamps into 0..1 on both sides.
        player.SetVolume(1.5f);
        Assert.Equal(1f, source.volume);
        player.SetVolume(-0.5f);
        Assert.Equal(0f, source.volume);
    }

    [Fact]
    public void MusicPlayer_with_an_empty_playlist_warns_and_plays_nothing()
    {
        var source = Load(Create<MusicPlayer>(typeof(AudioSource))).GetComponent<AudioSource>();
        Engine.Run(5);
        Assert.Contains("[Warning] [MusicPlayer] Playlist je prazdny", Log);
        Assert.False(source.isPlaying);
        Assert.Null(source.clip);
    }
}
