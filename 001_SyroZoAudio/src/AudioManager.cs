/*
 * Loads an XNA audio engine, its wave banks and one sound bank, then plays named cues from that
 * bank either plain or positioned in 3D against one shared listener. Callers must call Update
 * regularly: each pass disposes cues that have stopped, re-applies emitter vectors to 3D cues
 * still playing, then updates the engine. 3D cues ride in small holder objects that return to a
 * stack for reuse once their cue stops. An emitter with a NaN or over-large component is not
 * played, and is not repositioned later.
 */
#region Using
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

#endregion

namespace SyroZo.Audio
{
    public class AudioManager : IDisposable
    {
        #region Fields (6)

        AudioEngine audioEngine;
        SoundBank soundBank;
        List<WaveBank> waveBanks = new List<WaveBank>();

        /// <summary>
        /// The one listener every 3D cue is positioned against; callers move it through the
        /// Listener property.
        /// </summary>
        AudioListener listener = new AudioListener();
        /// <summary>
        /// Cues started by PlayCue, kept only so UpdateNormalCues can dispose them once stopped.
        /// </summary>
        List<Cue> normalCues = new List<Cue>();
        /// <summary>
        /// A single scratch AudioEmitter: Apply3D copies each IAudioEmitter's vectors into it right
        /// before applying, so one instance serves every 3D cue.
        /// </summary>
        AudioEmitter emitter = new AudioEmitter();
        /// <summary>
        /// Holders of 3D cues now playing; Update3DCues moves stopped ones to cuePool, which
        /// Play3DCue pops before allocating a new holder.
        /// </summary>
        List<Cue3D> active3DCues = new List<Cue3D>();
        Stack<Cue3D> cuePool = new Stack<Cue3D>();

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioManager" /> class.
        /// </summary>
        /// <param name="settingFileName">Name of the setting file.</param>
        /// <param name="inMemoryWaveBankFileNames">The in memory wave bank file names.</param>
        /// <param name="streamingWaveBankFileNames">The streaming wave bank file names.</param>
        /// <param name="soundBankFileName">Name of the sound bank file.</param>
        public AudioManager(string settingFileName,
      IEnumerable<string> inMemoryWaveBankFileNames,
      IEnumerable<string> streamingWaveBankFileNames,
      string soundBankFileName)
        {
            // The engine is created first because every wave bank and the sound bank are
            // constructed from it.
            this.audioEngine = new AudioEngine(settingFileName);
            foreach (string fileName in streamingWaveBankFileNames)
            {
                // With Hdd and 0.25 s this comes to 44 packets (traced in PackSizeCalculator), and
                // it is the same value for every streaming file.
                short packetSize = PackSizeCalculator.GetPacketSize(StorageType.Hdd, 0.25f);
                // Offset 0 starts the bank at the beginning of its file.
                WaveBank waveBank = new WaveBank(audioEngine, fileName, 0, packetSize);
                waveBanks.Add(waveBank);
            }
            foreach (string fileName in inMemoryWaveBankFileNames)
            {
                WaveBank waveBank = new WaveBank(audioEngine, fileName);
                waveBanks.Add(waveBank);
            }

            this.soundBank = new SoundBank(audioEngine, soundBankFileName);
            // One engine update right after loading lets the engine process the new banks before
            // any cue is requested.
            audioEngine.Update();
        }

        #endregion Constructors

        #region Properties (2)

        public AudioEngine AudioEngine
        {
            get { return audioEngine; }
        }

        public AudioListener Listener
        {
            get { return listener; }
        }

        #endregion Properties

        #region Methods (7)

        /// <summary>
        /// Plays the 3D cue.
        /// </summary>
        /// <param name="cueName">Name of the cue.</param>
        /// <param name="emitter">The emitter.</param>
        public Cue Play3DCue(string cueName, IAudioEmitter emitter)
        {
            // An invalid emitter returns null before any holder or cue is taken, so callers must
            // handle a null result.
            if (!IsEmitterValid(emitter))
            {
                return null;
            }

            Cue3D cue3D;
            if (cuePool.Count > 0)
            {
                cue3D = cuePool.Pop();
            }
            else
            {
                cue3D = new Cue3D();
            }
            // The cue is positioned before Play so it starts at the emitter's place rather than
            // moving there a frame later.
            cue3D.Cue = soundBank.GetCue(cueName);
            cue3D.Emitter = emitter;

            Apply3D(cue3D);

            cue3D.Cue.Play();
            // Tracking it lets each Update reposition it and, once stopped, dispose it and pool
            // its holder.
            active3DCues.Add(cue3D);
            return cue3D.Cue;
        }

        /// <summary>
        /// Plays the cue.
        /// </summary>
        /// <param name="cueName">Name of the cue.</param>
        /// <returns>
        /// A Cue object representing the cue played.
        /// </returns>
        public Cue PlayCue(string cueName)
        {
            Cue cue = soundBank.GetCue(cueName);
            cue.Play();
            normalCues.Add(cue);
            return cue;
        }

        public void Update(float elapsedTime)
        {
            // 3D cues are refreshed before the engine update so new positions take effect in the
            // same pass.
            Update3DCues();
            UpdateNormalCues();
            audioEngine.Update();
        }

        void Update3DCues()
        {
            // The index advances only when an entry is kept, because RemoveAt shifts the next
            // entry into slot i; with [a stopped, b playing], a is removed, b moves to 0 and is
            // checked next.
            for (int i = 0; i < active3DCues.Count; )
            {
                Cue3D cue3D = active3DCues[i];
                if (cue3D.Cue.IsStopped)
                {
                    // The cue is disposed before the holder is pooled; the holder keeps its old
                    // Cue and Emitter until Play3DCue overwrites both.
                    cue3D.Cue.Dispose();
                    cuePool.Push(cue3D);
                    active3DCues.RemoveAt(i);
                }
                else
                {
                    Apply3D(cue3D);
                    i++;
                }
            }
        }

        void UpdateNormalCues()
        {
            // Same removal pattern as Update3DCues: i moves only past cues still playing.
            for (int i = 0; i < normalCues.Count; )
            {
                Cue cue = normalCues[i];
                if (cue.IsStopped)
                {
                    cue.Dispose();
                    normalCues.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="AudioManager" />.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        void Dispose(bool disposing)
        {
            // Only Dispose() passes true; the finalizer passes false and frees nothing here. The
            // banks are disposed before the engine they were created with.
            if (disposing)
            {
                // Free managed resources.
                soundBank.Dispose();
                foreach (WaveBank waveBank in waveBanks)
                {
                    waveBank.Dispose();
                }
                waveBanks.Clear();
                audioEngine.Dispose();
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="AudioManager" /> class.
        /// </summary>
        ~AudioManager()
        {
            Dispose(false);
        }

        /// <summary>
        /// Applies the 3 D.
        /// </summary>
        /// <param name="cue3D">The cue 3D.</param>
        void Apply3D(Cue3D cue3D)
        {
            // Re-checked every frame because emitter vectors can change while the cue plays; an
            // invalid one leaves the cue at its last applied position.
            if (!IsEmitterValid(cue3D.Emitter))
            {
                return;
            }
            emitter.Position = cue3D.Emitter.Position;
            emitter.Forward = cue3D.Emitter.Forward;
            emitter.Up = cue3D.Emitter.Up;
            emitter.Velocity = cue3D.Emitter.Velocity;

            cue3D.Cue.Apply3D(listener, emitter);
        }

        bool IsEmitterValid(IAudioEmitter emitter)
        {
            // The first vector with a bad component ends the check.
            if (IsUnacceptable(emitter.Position)) return false;
            if (IsUnacceptable(emitter.Forward)) return false;
            if (IsUnacceptable(emitter.Up)) return false;
            if (IsUnacceptable(emitter.Velocity)) return false;

            return true;
        }

        bool IsUnacceptable(Vector3 value)
        {
            return
              IsUnacceptable(value.X) ||
              IsUnacceptable(value.Y) ||
              IsUnacceptable(value.Z);
        }

        bool IsUnacceptable(float value)
        {
            // NaN fails every comparison, so it needs its own test; (0, 20000, 0) is rejected on
            // Y, while exactly 10000 passes.
            return float.IsNaN(value) || value > 10000;
        }
        #endregion Methods

        #region Nested Classes (1)

        /// <summary>
        /// Pairs a playing cue with the emitter it follows; instances are recycled through cuePool.
        /// </summary>
        private class Cue3D
        {
            #region Fields (2)

            public Cue Cue;
            public IAudioEmitter Emitter;

            #endregion Fields
        }

        #endregion Nested Classes
    }
}
