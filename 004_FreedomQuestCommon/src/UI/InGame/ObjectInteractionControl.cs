/*
 * Shows a small panel with an object's picture and a message, and animates it on new content. The
 * panel fades out and shrinks, swaps its text and thumbnail at zero opacity, then fades back in
 * while a one-second pulse scales it from zero up to full size. Subclasses call ShowControl to
 * supply content, may extend Hide and the thumbnail update, and use Offset to place extra
 * children. One of two background layouts is chosen by a mode number fixed at construction.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SyroZo.GraphicalUI;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderManagement;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.UI.Localization;
using SyroZo.Utilities.Core;

using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.UI.Localization;
using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.Control;

namespace FreedomQuest.Common.UI.InGame
{
    //--------------------------------------------------------
    //   ObjectControl
    //--------------------------------------------------------
    #region Object Control
    internal class ObjectInteractionControl : CollectionControl
    {
        /// <summary>
        /// A full opacity change takes a quarter second, and the shrink in UpdateScale also runs at
        /// four units per second.
        /// </summary>
        private const float blendDuration = 0.25f;
        /// <summary>
        /// This is the delay after the content swap before fading back in; at 0, the fade-in starts
        /// as soon as any time has passed.
        /// </summary>
        private const float transparentDuration = 0.0f;
        /// <summary>
        /// This is the length in seconds of the pulse in UpdateScale; from this time on, the scale
        /// is held at 1.
        /// </summary>
        private const float blinkDuration = 1.0f;
        private const float numberOfBlinks = 1.0f;
        
        private SceneManager sceneManager;
        private LocalizedContentProvider contentProvider;
        //--------------------------------------------------------
        private int backgroundMode;
        private GameObject interactableObject;
        private ILocalizedContent<string> interactableObjectTextMessage;
        private bool newData;
        private bool enabled;
        /// <summary>
        /// This counts seconds since the content swap. ShowControl resets it, but it only advances
        /// after newData clears, so the pulse always starts at the swap.
        /// </summary>
        private float time;
        /// <summary>
        /// This is half the background size; every child is placed relative to the background's
        /// centre by subtracting it.
        /// </summary>
        private Vector2 offset;
        //--------------------------------------------------------
        private GraphicalPictureBox background;
        private GraphicalPictureBox thumbnail;
        private GraphicalTextBox textMessageBox;

        public ObjectInteractionControl(SceneManager sceneManager, LocalizedContentProvider contentProvider, int backgroundMode)
        {
            this.sceneManager = sceneManager;
            this.contentProvider = contentProvider;
            this.backgroundMode = backgroundMode;
            Initialize();
        }
        protected void ShowControl(GameObject interactableObject, ILocalizedContent<string> interactableObjectTextMessage, bool newData)
        {
            // A repeat call with the same object and the same message text, and without newData
            // forced, returns early so the animation is not restarted every frame. The incoming
            // message must be non-null here, since its Value is read.
            if (!newData && this.interactableObject != null && this.interactableObject == interactableObject && this.interactableObjectTextMessage.Value != null)
            {
                if (this.interactableObjectTextMessage.Value == interactableObjectTextMessage.Value) return;
            }

            this.interactableObject = interactableObject;
            this.interactableObjectTextMessage = interactableObjectTextMessage;
            this.enabled = true;
            this.newData = true;
            this.time = 0;
        }
        public virtual void Hide()
        {           
            this.enabled = false;
            this.newData = false;
            this.interactableObject = null;
            this.interactableObjectTextMessage = null;
        }
        
        
        public override Size Size
        {
            get { return this.background.Image.Value.Size; }
        }
        protected override void OnUpdate(float elapsedTime)
        {
            if (!enabled)
            {
                // While hidden, the panel keeps fading and shrinking but skips base.OnUpdate.
                this.Opacity -= (elapsedTime / ObjectInteractionControl.blendDuration);
                UpdateScale(elapsedTime);
                return;
            }

            if (newData)
            {
                if (this.Opacity > 0)
                {
                    this.Opacity -= (elapsedTime / ObjectInteractionControl.blendDuration);
                }
                else
                {
                    // The swap happens only at zero opacity. Since newData stays true until here,
                    // UpdateScale has also been shrinking the panel during the fade-out.
                    textMessageBox.Text = interactableObjectTextMessage;
                    UpdateObjectThumbnail();
                    newData = false;
                }
            }
            else
            {
                time += elapsedTime;
                if (time > transparentDuration)
                {
                    this.Opacity += (elapsedTime / ObjectInteractionControl.blendDuration);
                }
            }
            
            UpdateScale(elapsedTime);
            base.OnUpdate(elapsedTime);
        }
        
        protected Vector2 Offset { get { return this.offset; } }

        private void Initialize()
        {
            Opacity = 0;

            this.background = new GraphicalPictureBox(sceneManager);
            // Only modes 1 and 2 exist, and any other value throws. The background image must be
            // set before Size is read for the offset.
            if (backgroundMode == 1)
            {
                this.background.Image = contentProvider.GetImage("In-Game/Object Interaction/Object Interaction 1");
            }
            else if (backgroundMode == 2)
            {
                this.background.Image = contentProvider.GetImage("In-Game/Object Interaction/Object Interaction 2");
            }
            else
            {
                throw new ApplicationException("Invalid background mode.");
            }

            this.background.ZOrder.RelativeValue = 0;
            this.offset = new Vector2((float)(Size.Width / 2), (float)(Size.Height / 2));
            this.background.Location = -offset;
            Children.Add(background);

            this.thumbnail = new GraphicalPictureBox(sceneManager);
            if (backgroundMode == 1)
            {
                // Mode 1 places the thumbnail 41 units higher than mode 2 (26 against 67), and the
                // text box below does the same (50 against 91).
                this.thumbnail.Location = new Vector2(25.0f, 26.0f) - offset;
            }
            else
            {
                this.thumbnail.Location = new Vector2(25.0f, 67.0f) - offset;
            }
            this.thumbnail.Anchor = AnchorStyles.None;
            this.thumbnail.ZOrder.RelativeValue = 1;
            Children.Add(thumbnail);

            this.textMessageBox = new GraphicalTextBox(sceneManager);
            textMessageBox.Font = contentProvider.GetFont("SmallFont");
            this.textMessageBox.ZOrder.RelativeValue = 2;
            this.textMessageBox.Anchor = AnchorStyles.None;
            if (backgroundMode == 1)
            {
                this.textMessageBox.Location = new Vector2(137.0f, 50.0f) - offset;
                this.textMessageBox.TextAreaSize = new Size(337, 55);
            }
            else
            {
                this.textMessageBox.Location = new Vector2(137.0f, 91.0f) - offset;
                this.textMessageBox.TextAreaSize = new Size(337, 55);
            }
            textMessageBox.Color = Color.White;
            textMessageBox.Format.VerticalAlignment = TextAlignment.Near;
            textMessageBox.Format.LineAlignment = TextAlignment.Near;
            textMessageBox.Format.ShadowColor = new Color(0, 0, 0, 0);
            Children.Add(textMessageBox);
        }
        

        protected virtual void UpdateObjectThumbnail()
        {
            // Without an object, the method returns and leaves the thumbnail unchanged.
            if (interactableObject == null) return;

            Texture2D thumbnailTexture;
            if (interactableObject is Characters.Character)
            {
                thumbnailTexture = (interactableObject as Characters.Character).CharacterProperties.PortraitImage;
            }
            else if (interactableObject is Item)
            {
                thumbnailTexture = (interactableObject as Item).ItemProperties.ThumbnailImage;
            }
            else
            {
                throw new ApplicationException("Unexpected object type: " + interactableObject.GetType());
            }

            thumbnail.Image =  new NonLocalizedImage(new SimpleImage(sceneManager.RenderServices, thumbnailTexture));
            // This scales the picture to 104 units wide, so a 208-pixel texture gets 0.5.
            this.thumbnail.Scale = new Vector2(104.0f / this.thumbnail.Image.Value.Size.Width);                        
        }
        private void UpdateScale(float elapsedTime)
        {
            // The panel shrinks at four units per second while hidden or waiting for a swap. The
            // clamp sets the whole scale to zero once X goes negative.
            if (!enabled || newData)
            {
                this.Scale -= new Vector2(elapsedTime / ObjectInteractionControl.blendDuration);
                if (this.Scale.X < 0)
                {
                    this.Scale = Vector2.Zero;
                }
            }
            else
            {
                if (time >= ObjectInteractionControl.blinkDuration)
                {
                    this.Scale = new Vector2(1.0f);
                    return;
                }

                // With the current one-second, one-blink settings, the sine's argument is pi times
                // (t + t squared). It sweeps from 0 to 2 pi, so the absolute value rises and falls
                // twice, faster toward the end; at t = 0.5 it gives |sin(0.75 pi)| = 0.707.
                float scale = (float)System.Math.Abs(System.Math.Sin(Math.PI * time * (1 + time / ObjectInteractionControl.blinkDuration) * ObjectInteractionControl.numberOfBlinks / ObjectInteractionControl.blinkDuration));
                // Blending toward 1 by t damps the pulse: at t = 0.5 the scale is 0.707 + 0.5 ×
                // 0.293 = 0.854. It is 0 at t = 0 and nears 1 as t nears 1, matching the held
                // value.
                scale = MathHelper.Lerp(scale, 1.0f, time / ObjectInteractionControl.blinkDuration);
                this.Scale = new Vector2(scale);
            }
        }

    }
    #endregion
}
