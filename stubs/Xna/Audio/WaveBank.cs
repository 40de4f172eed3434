// Stand-in for XNA 3.1: WaveBank, the wave data of the engine (not read).
using System;

namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>A wave bank, in memory or streamed; the file is not read.</summary>
    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { }
        public WaveBank(AudioEngine audioEngine, string streamingWaveBankFilename, int offset, short packetsize) { }

        public void Dispose() { }
    }
}
