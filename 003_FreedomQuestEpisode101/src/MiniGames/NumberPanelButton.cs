/*
 * Draws one key of a number panel as a control whose children are a normal image, a pressed image
 * and a usage hint. Press starts a 0.4 second pressed period and plays the key's cue, refusing
 * further presses until that period runs out. OnUpdate counts the period down each frame and shows
 * one of the two backgrounds. Keys 0 to 6 each have their own images and cue, while the accept key
 * has images but no cue.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FreedomQuest.Common.Services;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.GraphicalUI;

namespace FreedomQuest.Episode101.MiniGames
{
    class NumberPanelButton : CollectionControl
    {
        private GameServices gameServices;

        private NumberPanelButtons buttonType;
        /// <summary>
        /// Remaining pressed time. It starts at 0, so the first press is accepted, and it keeps
        /// falling below zero between presses.
        /// </summary>
        private float pressedRemainedTime;

        private GraphicalPictureBox normalBackground;
        private GraphicalPictureBox pressedBackground;
        private GraphicalTextBox selectionTextBox;

        private string pressCueName;

        /// <summary>
        /// Size of a key image in the 1280x720 layout; the panel spaces its grid with it.
        /// </summary>
        public const int NormalWidth = 120;
        /// <summary>
        /// Keys are square, 120 by 120.
        /// </summary>
        public const int NormalHeight = 120;


        public NumberPanelButton(GameServices gameServices, NumberPanelButtons buttonType)
        {
            this.gameServices = gameServices;
            this.buttonType = buttonType;
            Initialize();
        }


        /// <summary>
        /// Selection has no field of its own; it is stored only as the hint's visibility.
        /// </summary>
        public bool IsSelected
        {
            get { return selectionTextBox.IsVisible; }
            set { selectionTextBox.IsVisible = value; }
        }
        public NumberPanelButtons ButtonType { get { return buttonType; } }

        public bool Press()
        {
            // A press during the pressed period is refused and plays nothing.
            if (pressedRemainedTime > 0) return false;

            // With 0.25 second frames the timer goes 0.4, 0.15, -0.1, so the pressed image shows
            // for two updates and the next press is accepted after that.
            pressedRemainedTime = 0.4f;

            if (pressCueName != null)
                gameServices.AudioServices.AudioManager.PlayCue(pressCueName);

            return true;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            pressedRemainedTime -= elapsedTime;

            // Both backgrounds keep full opacity, so visibility alone picks which one is drawn.
            if (pressedRemainedTime > 0)
            {
                normalBackground.IsVisible = false;
                pressedBackground.IsVisible = true;
            }
            else
            {
                normalBackground.IsVisible = true;
                pressedBackground.IsVisible = false;
            }

            // The base update runs after the background swap.
            base.OnUpdate(elapsedTime);
        }


        private void Initialize()
        {
            var sceneManager = gameServices.GraphicsServices.SceneManager;
            var contentProvider = gameServices.UIServices.ContentProvider;


            normalBackground = new GraphicalPictureBox(sceneManager);
            // Z-orders 0, 1 and 2 place the pressed image over the normal one and the hint above
            // both.
            normalBackground.ZOrder.RelativeValue = 0;
            normalBackground.Opacity = 1.0f;
            this.Children.Add(normalBackground);

            pressedBackground = new GraphicalPictureBox(sceneManager);
            pressedBackground.ZOrder.RelativeValue = 1;
            pressedBackground.Opacity = 1.0f;
            this.Children.Add(pressedBackground);

            switch (buttonType)
            {
                case NumberPanelButtons.Button0:
                    normalBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/0 Button - Normal");
                    pressedBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/0 Button - Pressed");
                    pressCueName = "Effects - NumberPanel Button 0";
                    break;
                case NumberPanelButtons.Button1:
                    normalBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/1 Button - Normal");
                    pressedBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/1 Button - Pressed");
                    pressCueName = "Effects - NumberPanel Button 1";
                    break;
                case NumberPanelButtons.Button2:
                    normalBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/2 Button - Normal");
                    pressedBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/2 Button - Pressed");
                    pressCueName = "Effects - NumberPanel Button 2";
                    break;
                case NumberPanelButtons.Button3:
                    normalBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/3 Button - Normal");
                    pressedBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/3 Button - Pressed");
                    pressCueName = "Effects - NumberPanel Button 3";
                    break;
                case NumberPanelButtons.Button4:
                    normalBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/4 Button - Normal");
                    pressedBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/4 Button - Pressed");
                    pressCueName = "Effects - NumberPanel Button 4";
                    break;
                case NumberPanelButtons.Button5:
                    normalBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/5 Button - Normal");
                    pressedBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/5 Button - Pressed");
                    pressCueName = "Effects - NumberPanel Button 5";
                    break;
                case NumberPanelButtons.Button6:
                    normalBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/6 Button - Normal");
                    pressedBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/6 Button - Pressed");
                    pressCueName = "Effects - NumberPanel Button 6";
                    break;
                case NumberPanelButtons.ButtonAccept:
                    normalBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/Accept Button - Normal");
                    pressedBackground.Image = contentProvider.GetImage("Mini-Games/Number Panel/Accept Button - Pressed");
                    // With a null cue, Press still starts the pressed period and returns true, but
                    // plays no sound.
                    pressCueName = null;
                    break;
                // An unknown key type throws before the hint text box is created.
                default: throw new ApplicationException("Unexpected panel button : " + buttonType);
            }


            selectionTextBox = new GraphicalTextBox(sceneManager);
            selectionTextBox.Font = contentProvider.GetFont("SmallFont");
            // Shows the input binding for the interaction as the hint for pressing the selected
            // key.
            selectionTextBox.Text = contentProvider.GetUsageText("", Common.Configuration.GameInputActions.Interaction);
            selectionTextBox.ZOrder.RelativeValue = 2;
            selectionTextBox.Location = new Vector2(0, 0);
            // The hint area matches the normal image, so centred alignment places the hint in the
            // middle of the key.
            selectionTextBox.TextAreaSize = normalBackground.Image.Value.Size;
            selectionTextBox.Format.LineAlignment = TextAlignment.Center;
            selectionTextBox.Format.VerticalAlignment = TextAlignment.Center;
            selectionTextBox.Format.ShadowColor = Color.TransparentBlack;
            selectionTextBox.IsVisible = false;
            this.Children.Add(selectionTextBox);
        }
    }
}
