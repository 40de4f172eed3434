namespace FreedomQuest.Common.Services
{
    using System;
    using Microsoft.Xna.Framework.Audio;
    using SyroZo.Audio;

    /// <summary>
    /// Represents a sound cue that can be played multiple times on different audio emitters.
    /// </summary>
    public class SoundCue
    {
        /// <summary>
        /// The name of the cue.
        /// </summary>
        private string cueName;

        /// <summary>
        /// The audio services.
        /// </summary>
        private AudioServices audioServices;

        /// <summary>
        /// The current volume.
        /// </summary>
        private float volume;

        /// <summary>
        /// The current pitch.
        /// </summary>
        private float? pitch;

        /// <summary>
        /// The audio emitter the cue will be played from.
        /// </summary>
        private IAudioEmitter audioEmitter;

        /// <summary>
        /// The actual cue.
        /// </summary>
        private Cue cue;

        /// <summary>
        /// Initializes a new instance of the <see cref="SoundCue"/> class.
        /// </summary>
        /// <param name="cueName">Name of the cue.</param>
        /// <param name="audioEmitter">The audio emitter.</param>
        /// <param name="audioServices">The audio services.</param>
        public SoundCue(string cueName, IAudioEmitter audioEmitter, AudioServices audioServices)
        {
            // An empty or null name fails here, at construction, rather than later when Play is
            // called.
            if (string.IsNullOrEmpty(cueName))
            {
                throw new ArgumentException("cue name is not valid.");
            }

            this.cueName = cueName;
            this.audioEmitter = audioEmitter;
            this.audioServices = audioServices;
        }

        /// <summary>
        /// Gets a value indicating whether this cue is stopped.
        /// </summary>
        public bool IsStopped
        {
            get
            {
                // Reading this property drops a cue that has finished, so the next Play starts a
                // new one.
                this.UpdateInternal();

                return this.cue == null;
            }
        }

        /// <summary>
        /// Gets or sets the volume.
        /// </summary>
        public float Volume
        {
            get
            {
                return this.volume;
            }

            set
            {
                this.volume = value;
                // A stopped cue keeps the value, and Play applies it to the next cue it creates.
                if (!this.IsStopped)
                {
                    this.cue.SetVariable("Volume", this.volume);
                }
            }
        }

        /// <summary>
        /// Gets or sets the pitch.
        /// </summary>
        public float Pitch
        {
            get
            {
                // An unset pitch reads as 1 and is never pushed to the cue.
                if (!this.pitch.HasValue)
                {
                    return 1;
                }

                return this.pitch.Value;
            }

            set
            {
                // The pitch is clamped to the range 0 to 2. A value of 3 becomes 2, and -1 becomes
                // 0.
                if (value < 0)
                {
                    value = 0;
                }

                if (value > 2)
                {
                    value = 2;
                }

                this.pitch = value;
                if (!this.IsStopped)
                {
                    this.cue.SetVariable("Pitch", this.pitch.Value);
                }
            }
        }

        /// <summary>
        /// Gets the audio emitter.
        /// </summary>
        public IAudioEmitter AudioEmitter
        {
            get { return this.audioEmitter; }
        }

        /// <summary>
        /// Plays this cue.
        /// </summary>
        public void Play()
        {
            // A new cue is created only when none is active, so calling Play while the cue is
            // playing does not restart it.
            if (this.IsStopped)
            {
                // Play on 3d if we have an emitter and if 2d otherwise...
                if (this.audioEmitter != null)
                {
                    // A cue with an emitter is played positionally in 3D. A cue without one is
                    // played in 2D.
                    this.cue = this.audioServices.AudioManager.Play3DCue(this.cueName, this.audioEmitter);
                }
                else
                {
                    this.cue = this.audioServices.AudioManager.PlayCue(this.cueName);
                }

                // Update the sound's volume and pitch...
                this.cue.SetVariable("Volume", this.volume);
                if (this.pitch.HasValue)
                {
                    this.cue.SetVariable("Pitch", this.pitch.Value);
                }
            }

            // A cue that is active but paused is resumed rather than replaced.
            if (this.cue.IsPaused)
            {
                this.cue.Resume();
            }
        }

        /// <summary>
        /// Stops this cue.
        /// </summary>
        public void Stop()
        {
            if (this.IsStopped)
            {
                return;
            }

            // AsAuthored lets the cue run its authored stop behaviour. Until that ends, IsStopping
            // makes IsStopped report true.
            this.cue.Stop(AudioStopOptions.AsAuthored);
        }

        /// <summary>
        /// Updates the internal status of this instance.
        /// </summary>
        private void UpdateInternal()
        {
            if (this.cue == null)
            {
                return;
            }

            // A cue that is stopping counts as stopped, so Play can start a fresh one right away.
            if (this.cue.IsDisposed || this.cue.IsStopped || this.cue.IsStopping)
            {
                this.cue = null;
            }
        }
    }
}
