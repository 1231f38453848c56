using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace ScreenRecorder.Classes
{
    /// <summary>
    /// Records what the device plays (loopback) as float samples with the given channel count.
    /// </summary>
    public class WasapiSystemSoundCapturer : WasapiCapture
    {
        public WasapiSystemSoundCapturer(MMDevice captureDevice, bool useEventSync, int channelCount)
            : base(captureDevice, useEventSync)
        {
            WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(captureDevice.AudioClient.MixFormat.SampleRate, channelCount);
        }

        protected override AudioClientStreamFlags GetAudioClientStreamFlags()
        {
            return AudioClientStreamFlags.Loopback;
        }
    }
}
