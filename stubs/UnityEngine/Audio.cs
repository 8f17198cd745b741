// Stand-in for the Unity engine's audio: sources keep their play state, mute and volume; a clip
// with a length stops on its own unless the source loops. Nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
        public bool loaded { get; private set; }
        public bool LoadAudioData() => loaded = true;
    }

    public class AudioSource : Behaviour
    {
        float m_volume = 1f, delay;
        bool paused;

        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        public float volume { get => m_volume; set => m_volume = Mathf.Clamp01(value); }

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            this.delay = delay;
            time = 0;
            paused = false;
            isPlaying = true;
        }

        public void Stop() => isPlaying = paused = false;

        public void Pause()
        {
            paused = isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying |= paused;
            paused = false;
        }

        internal void Advance(float dt)
        {
            if (!isPlaying) return;
            if (delay > 0) { delay -= dt; return; }
            time += dt;
            if (clip != null && clip.length > 0 && time >= clip.length)
            {
                if (loop) time -= clip.length;
                else Stop();
            }
        }
    }
}
