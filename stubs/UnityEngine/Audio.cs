// Stand-in za Unity engine - NENI to Unity. Prehravani bez zvuku: jen casovani podle Time.time.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        // Jako import zvukoveho souboru v editoru: delka = pocet vzorku / frekvence.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Component
    {
        private bool _playing, _paused;
        private float _startTime, _pauseTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;

        // Hraje od Play, dokud neuplyne delka klipu (bez casu v pauze).
        public bool isPlaying => _playing && !_paused && clip != null && (loop || Time.time - _startTime < clip.length);

        public void Play()
        {
            _playing = true;
            _paused = false;
            _startTime = Time.time;
        }

        public void Stop() => _playing = _paused = false;

        public void Pause()
        {
            if (_paused) return;
            _paused = true;
            _pauseTime = Time.time;
        }

        public void UnPause()
        {
            if (!_paused) return;
            _paused = false;
            _startTime += Time.time - _pauseTime;
        }
    }
}
