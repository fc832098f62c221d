// Stand-in for the Unity engine's audio: clips hold real samples (read from WAV files); a source plays
// nothing but prints which clip it plays, keeps its play time, and computes the spectrum at that time.
using System;

namespace UnityEngine
{
    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

    public partial class AudioClip : Object
    {
        internal float[] data = new float[0];
        public int frequency = 44100;
        public int channels = 1;
        public int samples => data.Length / channels;
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool SetData(float[] samples, int offsetSamples)
        {
            Array.Copy(samples, 0, data, offsetSamples * channels, Math.Min(samples.Length, data.Length - offsetSamples * channels));
            return true;
        }

        // 16-bit PCM WAV.
        internal static AudioClip FromWav(byte[] wav)
        {
            var clip = new AudioClip();
            for (int i = 12; i + 8 <= wav.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(wav, i, 4);
                int size = BitConverter.ToInt32(wav, i + 4);
                if (id == "fmt ")
                {
                    clip.channels = BitConverter.ToInt16(wav, i + 10);
                    clip.frequency = BitConverter.ToInt32(wav, i + 12);
                }
                else if (id == "data")
                {
                    size = Math.Min(size, wav.Length - i - 8);
                    clip.data = new float[size / 2];
                    for (int k = 0; k < clip.data.Length; k++) clip.data[k] = BitConverter.ToInt16(wav, i + 8 + k * 2) / 32768f;
                }
                i += 8 + size + (size & 1);
            }
            return clip;
        }
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float time;
        public float pitch = 1;
        public float volume = 1;
        public bool loop;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Debug.Log("play " + clip?.name);
        }

        public void PlayOneShot(AudioClip _clip) => Debug.Log("play " + _clip?.name);
        public void Stop() { isPlaying = false; time = 0; }
        public void Pause() => isPlaying = false;

        void Update()
        {
            if (!isPlaying || clip == null) return;
            time += Time.deltaTime * pitch;
            if (time < clip.length) return;
            if (loop) time -= clip.length;
            else Stop();
        }

        // The magnitude spectrum of the 2N samples (first channel) that end at the play time.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            // Any array length runs here, unlike Unity, which requires a power of two from 64 to
            // 8192.
            int n = samples.Length * 2;
            var re = new double[n];
            var im = new double[n];
            int end = clip == null ? 0 : (int)(time * clip.frequency);
            for (int i = 0; i < n; i++)
            {
                int s = end - n + i;
                double v = clip != null && s >= 0 && s < clip.samples ? clip.data[s * clip.channels + channel] : 0;
                double a = 2 * Math.PI * i / (n - 1);
                // These are the Blackman-Harris coefficients, used on every call whatever window
                // is passed, whereas Unity applies the FFTWindow given.
                re[i] = v * (0.35875 - 0.48829 * Math.Cos(a) + 0.14128 * Math.Cos(2 * a) - 0.01168 * Math.Cos(3 * a));
            }
            Fft(re, im);
            for (int i = 0; i < samples.Length; i++) samples[i] = (float)(Math.Sqrt(re[i] * re[i] + im[i] * im[i]) / samples.Length);
        }

        static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j) { (re[i], re[j]) = (re[j], re[i]); (im[i], im[j]) = (im[j], im[i]); }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double ang = -2 * Math.PI / len;
                for (int i = 0; i < n; i += len)
                    for (int k = 0; k < len / 2; k++)
                    {
                        double wr = Math.Cos(ang * k), wi = Math.Sin(ang * k);
                        double xr = re[i + k + len / 2] * wr - im[i + k + len / 2] * wi;
                        double xi = re[i + k + len / 2] * wi + im[i + k + len / 2] * wr;
                        re[i + k + len / 2] = re[i + k] - xr; im[i + k + len / 2] = im[i + k] - xi;
                        re[i + k] += xr; im[i + k] += xi;
                    }
            }
        }
    }
}
