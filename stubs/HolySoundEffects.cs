// A stand-in of the Holylib.HolySoundEffects sound library: there is no sound device here, so a
// played clip is written to the console, its speaker, and lives as a SoundSource object.
using UnityEngine;

namespace Holylib.HolySoundEffects
{
    public static class SoundEffects
    {
        public static SoundSource PlaySFX(this AudioClip clip)
        {
            System.Console.WriteLine("sfx: " + clip.name);
            return new GameObject(clip.name).AddComponent<SoundSource>();
        }
    }

    public class SoundSource : MonoBehaviour
    {
        static readonly System.Random random = new System.Random();
        public float pitch = 1;
        public bool loop;

        public SoundSource RandomPitchRange(float min, float max)
        {
            pitch = 1 + min + (float)random.NextDouble() * (max - min);
            return this;
        }

        public SoundSource SetLoop(bool value)
        {
            loop = value;
            return this;
        }

        public void StopSFX() => Destroy(gameObject);

        void Update()
        {
            if (!loop) Destroy(gameObject);
        }
    }
}
