/*
 * Plays one named cue as several overlapping instances, positioned in 3D through the emitter when
 * one is given. It tracks the instances in a list so that volume changes and stops reach each
 * instance it holds. Finished instances are pruned lazily: only reading IsStopped, which Stop also
 * does, drops cues that are disposed, stopped or stopping.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Audio;

using SyroZo.Audio;
using SyroZo.Utilities;

namespace FreedomQuest.Common.Services
{
    public class MultiInstanceSoundCue
    {
        private string cueName;
        private AudioServices audioServices;
        private List<Cue> cueList;
        private float volume;
        /// <summary>
        /// Scratch list reused by UpdateInternal so pruning does not allocate each time; it is
        /// cleared both before and after use.
        /// </summary>
        private List<Cue> cuesToRemove = new List<Cue>();
        private IAudioEmitter audioEmitter;

        public MultiInstanceSoundCue(string cueName, IAudioEmitter audioEmitter, AudioServices audioServices)
        {
            this.cueName = cueName;
            this.audioEmitter = audioEmitter;
            this.audioServices = audioServices;

            cueList = new List<Cue>();
        }

        public bool IsStopped
        {
            get
            {
                // Prunes finished cues first, so the count reflects only instances still playing.
                UpdateInternal();
                return cueList.Count == 0;
            }
        }

        public float Volume
        {
            get { return volume; }
            set
            {
                volume = value;
                // The field starts at 0, so an instance started before Volume is ever set gets 0
                // for the cue's Volume variable.
                for (int index = 0; index < cueList.Count; index++)
                {
                    cueList[index].SetVariable("Volume", volume);
                }
            }
        }

        public IAudioEmitter AudioEmitter
        {
            get { return audioEmitter; }
        }

        public void PlayNewInstance()
        {
            Cue newCue;

            if (audioEmitter != null)
            {
                newCue = audioServices.AudioManager.Play3DCue(cueName, audioEmitter);
            }
            else
            {
                newCue = audioServices.AudioManager.PlayCue(cueName);
            }

            // Each new instance takes the current volume, since the setter only reaches cues
            // already in the list.
            newCue.SetVariable("Volume", volume);
            cueList.Add(newCue);
        }

        public void Stop()
        {
            // Reading IsStopped prunes the list first, so only cues still playing receive the stop
            // call.
            if (IsStopped)
                return;

            for (int index = 0; index < cueList.Count; index++)
            {
                cueList[index].Stop(AudioStopOptions.AsAuthored);
            }
            cueList.Clear();
        }

        private void UpdateInternal()
        {
            if (cueList.Count == 0)
                return;

            cuesToRemove.Clear();

            for (int index = 0; index < cueList.Count; index++)
            {
                Cue cue = cueList[index];
                if (cue.IsDisposed || cue.IsStopped || cue.IsStopping)
                {
                    cuesToRemove.Add(cue);
                }
            }

            // Removal runs in a second pass because removing while indexing forward through
            // cueList would skip the element after each removed one.
            for (int index = 0; index < cuesToRemove.Count; index++)
            {
                cueList.Remove(cuesToRemove[index]);
            }

            cuesToRemove.Clear();
        }
    }
}
