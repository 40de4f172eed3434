/*
 * Holds a keypad code made of digit keys 0 to 6 and can play it back as a timed series of key
 * sounds, with matching blinks on a hint form. A code comes from random digits, from an explicit
 * key array or from a save node, and GetSaveData writes it back as numeric attributes. Play stores
 * the services and an optional 3D sound position and resets playback; after that the caller has to
 * call Update every frame, which steps one key per 0.4 of elapsed time and ends with the Accept
 * sound. Before Play, Update does nothing, because gameServices is still null.
 */
namespace FreedomQuest.Episode101.Scenes
{
    using FreedomQuest.Common.SaveLoad;
    using FreedomQuest.Common.Services;
    using FreedomQuest.Episode101.MiniGames;
    using Microsoft.Xna.Framework;
    using SyroZo.Audio;
    using System;

    internal class NumberPanelCode
    {
        public const string SaveDataNodeName = "NumberPanelCode";

        private NumberPanelButtons[] digits;
        /// <summary>
        /// -1 means playback has not started, values 0 to Length-1 mean a digit is sounding, and
        /// Length means the closing Accept step.
        /// </summary>
        private int playingDigitIndex = -1;
        /// <summary>
        /// Created lazily by the first Update after Play; it is disabled and dropped once playback
        /// moves past the Accept step.
        /// </summary>
        private LabCutSceneHintForm hintForm;
        private float playTime;
        private AudioEmitter emitter;
        private GameServices gameServices;

        /// <summary>
        /// Random.Next excludes its upper bound, so each digit is 0 to 6, which are exactly the
        /// values GetButtonByNumber accepts.
        /// </summary>
        public NumberPanelCode(int numberOfDigits)
        {
            this.digits = new NumberPanelButtons[numberOfDigits];
            Random rand = new Random();
            for (int i = 0; i < numberOfDigits; i++)
            {
                this.digits[i] = this.GetButtonByNumber(rand.Next(0, 7));
            }
        }

        /// <summary>
        /// The +1 makes maxDigit inclusive; any value outside 0 to 6 makes GetButtonByNumber throw.
        /// </summary>
        public NumberPanelCode(int numberOfDigits, int minDigit, int maxDigit)
        {
            this.digits = new NumberPanelButtons[numberOfDigits];
            Random rand = new Random();
            for (int i = 0; i < numberOfDigits; i++)
            {
                this.digits[i] = this.GetButtonByNumber(rand.Next(minDigit, maxDigit + 1));
            }
        }

        /// <summary>
        /// Stores the given array itself, so later changes to that array change the code, and
        /// Digits returns this same array.
        /// </summary>
        public NumberPanelCode(NumberPanelButtons[] digits)
        {
            this.digits = digits;
        }

        public NumberPanelCode(SaveDataNode saveData)
        {
            this.LoadFromSaveData(saveData);
        }

        /// <summary>
        /// Timeline for a two-digit code: Play calls Update(0), which plays digit 0 and sets
        /// playTime to 0.4. Digit 1 plays after 0.4, and the Accept cue plays after 0.8 with the
        /// index equal to Length. The next Update then sees index &gt;= Length and disables the
        /// hint form.
        /// </summary>
        public void Update(float elapsedTime)
        {
            if (this.playingDigitIndex >= digits.Length || this.gameServices == null)
            {
                if (this.hintForm != null)
                {
                    this.hintForm.Enabled = false;
                    this.hintForm = null;
                }
                return;
            }

            if (this.hintForm == null)
            {
                this.hintForm = new LabCutSceneHintForm(this.gameServices);
                this.hintForm.IsVisible = true;
                this.hintForm.ZOrder.RelativeValue = 1;
                this.hintForm.Enabled = true;
                this.gameServices.UIServices.Screen.Forms.Add(this.hintForm);
            }

            this.playTime -= elapsedTime;
            if (this.playTime <= 0)
            {
                // The next key is due 0.4 later; any amount by which elapsedTime overshot is
                // dropped rather than carried over.
                this.playTime = 0.4f;
                this.playingDigitIndex++;

                NumberPanelButtons button;
                if (this.playingDigitIndex == this.digits.Length)
                {
                    button = NumberPanelButtons.ButtonAccept;
                }
                else
                {
                    button = this.digits[this.playingDigitIndex];
                }
                string cueName = this.GetCueName(button);

                // Without a position the cue plays plain; with one it plays as a 3D cue from the
                // fixed emitter.
                if (this.emitter == null)
                {
                    this.gameServices.AudioServices.AudioManager.PlayCue(cueName);
                }
                else
                {
                    this.gameServices.AudioServices.AudioManager.Play3DCue(cueName, this.emitter);
                }
                this.hintForm.Blink(button);
            }
        }

        /// <summary>
        /// Restarting during playback is allowed: the index and timer reset and any existing hint
        /// form is reused. The immediate Update(0) makes the first key sound during this same call.
        /// </summary>
        public void Play(GameServices gameSerivces, Vector3? emitterPosition)
        {
            this.gameServices = gameSerivces;
            this.playTime = 0;
            this.playingDigitIndex = -1;
            if (emitterPosition.HasValue)
            {
                this.emitter = new AudioEmitter(emitterPosition.Value);
            }
            else
            {
                this.emitter = null;
            }
            this.Update(0);
        }

        public NumberPanelButtons[] Digits
        {
            get
            {
                return this.digits;
            }
        }

        /// <summary>
        /// False before Play, and also during the final Accept step, when the index equals Length.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return this.playingDigitIndex >= 0
                    && this.playingDigitIndex < this.digits.Length;
            }
        }

        /// <summary>
        /// Writes one attribute per digit, named Digit0, Digit1 and so on, each holding the digit's
        /// number; playback state is not saved.
        /// </summary>
        internal SaveDataNode GetSaveData()
        {
            SaveDataNode node = new SaveDataNode(SaveDataNodeName);
            for (int i = 0; i < this.digits.Length; i++)
            {
                node.Attributes["Digit" + i.ToString()] = this.GetNumberByButton(this.digits[i]).ToString();
            }
            return node;
        }

        /// <summary>
        /// Rebuilds the code from every attribute in the order the collection enumerates them,
        /// without reading the Digit-N names. A non-numeric value makes int.Parse throw, and a
        /// number outside 0 to 6 makes GetButtonByNumber throw.
        /// </summary>
        private void LoadFromSaveData(SaveDataNode saveData)
        {
            this.digits = new NumberPanelButtons[saveData.Attributes.Count];
            int index = 0;
            foreach (var pair in saveData.Attributes)
            {
                this.digits[index] = this.GetButtonByNumber(int.Parse(pair.Value));
                index++;
            }
        }

        private NumberPanelButtons GetButtonByNumber(int number)
        {
            switch (number)
            {
                case 0: return NumberPanelButtons.Button0;
                case 1: return NumberPanelButtons.Button1;
                case 2: return NumberPanelButtons.Button2;
                case 3: return NumberPanelButtons.Button3;
                case 4: return NumberPanelButtons.Button4;
                case 5: return NumberPanelButtons.Button5;
                case 6: return NumberPanelButtons.Button6;
                default: throw new ApplicationException();
            }
        }

        private int GetNumberByButton(NumberPanelButtons button)
        {
            switch (button)
            {
                case NumberPanelButtons.Button0: return 0;
                case NumberPanelButtons.Button1: return 1;
                case NumberPanelButtons.Button2: return 2;
                case NumberPanelButtons.Button3: return 3;
                case NumberPanelButtons.Button4: return 4;
                case NumberPanelButtons.Button5: return 5;
                case NumberPanelButtons.Button6: return 6;
                default: throw new ApplicationException();
            }
        }

        /// <summary>
        /// Accept maps to the same success cue name that NumberPanelForm plays on a correct entry.
        /// </summary>
        private string GetCueName(NumberPanelButtons button)
        {
            switch (button)
            {
                case NumberPanelButtons.Button0: return "Effects - NumberPanel Button 0";
                case NumberPanelButtons.Button1: return "Effects - NumberPanel Button 1";
                case NumberPanelButtons.Button2: return "Effects - NumberPanel Button 2";
                case NumberPanelButtons.Button3: return "Effects - NumberPanel Button 3";
                case NumberPanelButtons.Button4: return "Effects - NumberPanel Button 4";
                case NumberPanelButtons.Button5: return "Effects - NumberPanel Button 5";
                case NumberPanelButtons.Button6: return "Effects - NumberPanel Button 6";
                case NumberPanelButtons.ButtonAccept: return "Effects - NumberPanel Success";
                default: throw new ApplicationException();
            }
        }

        /// <summary>
        /// A stationary emitter: fixed position, the standard forward and up vectors, and zero
        /// velocity.
        /// </summary>
        private class AudioEmitter : IAudioEmitter
        {
            private Vector3 position;
            public AudioEmitter(Vector3 position)
            {
                this.position = position;
            }

            Vector3 IAudioEmitter.Forward
            {
                get { return Vector3.Forward; }
            }

            Vector3 IAudioEmitter.Position
            {
                get { return this.position; }
            }

            Vector3 IAudioEmitter.Up
            {
                get { return Vector3.Up; }
            }

            Vector3 IAudioEmitter.Velocity
            {
                get { return Vector3.Zero; }
            }
        }
    }
}
