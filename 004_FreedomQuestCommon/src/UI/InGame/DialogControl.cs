/*
 * Displays a dialog panel with the speaker's picture and a line of localized text, cross-fading
 * whenever the content changes. Show stores the speaker and text and flags new data. Each OnUpdate
 * then fades the panel out, swaps in the text and thumbnail once opacity reaches zero, and fades
 * back in. Hide clears the content and lets the panel fade out, skipping the base update while it
 * does so. An obstructive panel also carries a hint text about skipping.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SyroZo.GraphicalUI;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderManagement;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.UI.Localization;
using SyroZo.Utilities.Core;

using FreedomQuest.Common.Entities;
using FreedomQuest.Common.UI.Localization;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Control;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Characters;

namespace FreedomQuest.Common.UI.InGame
{
    public class DialogControl : CollectionControl
    {
        /// <summary>
        /// This is the number of seconds for a full 0-to-1 or 1-to-0 opacity change; at 60 updates
        /// per second, each step moves opacity by about 0.033.
        /// </summary>
        private const float blendDuration = 0.5f;

        private readonly SceneManager sceneManager;
        private readonly LocalizedContentProvider contentProvider;
        private readonly bool isObstructive;
        //--------------------------------------------------------
        private GameObject speakingObject;
        private ILocalizedContent<string> dialogText;
        /// <summary>
        /// Show sets this, and it is cleared only after the fade-out reaches zero and the new
        /// content is applied, so a second Show during the fade just replaces what will be shown.
        /// </summary>
        private bool newData;
        private bool enabled;
        //--------------------------------------------------------
        private GraphicalPictureBox background;
        private GraphicalPictureBox thumbnail;
        private GraphicalTextBox dialogTextBox;
        private GraphicalTextBox skipTextBox;

        public DialogControl(SceneManager sceneManager, LocalizedContentProvider contentProvider, bool isObstructive)
        {
            this.sceneManager = sceneManager;
            this.contentProvider = contentProvider;
            this.isObstructive = isObstructive;
            Initialize();
        }

        
        /// <summary>
        /// Both arguments are required. Calling Show while a line is visible still runs the full
        /// fade-out and fade-in, even when the same text is passed again.
        /// </summary>
        public void Show(GameObject speakingObject, ILocalizedContent<string> text)
        {
            if (speakingObject == null) throw new ArgumentNullException("speakingObject");
            if (text == null) throw new ArgumentNullException("text");

            this.speakingObject = speakingObject;
            this.dialogText = text;

            this.newData = true;
            this.enabled = true;
        }
        protected override void OnUpdate(float elapsedTime)
        {
            // While disabled the panel only fades, and base.OnUpdate is skipped until the next
            // Show.
            if (!enabled)
            {
                this.Opacity -= elapsedTime / DialogControl.blendDuration;
                return;
            }

            if (newData)
            {
                if (this.Opacity > 0)
                {
                    this.Opacity -= elapsedTime / DialogControl.blendDuration;
                }
                else
                {
                    // The text and thumbnail are replaced only while the panel is fully
                    // transparent, so the switch from old to new content is never seen.
                    dialogTextBox.Text = dialogText;
                    newData = false;
                    UpdateObjectThumbnail();
                }
            }
            else
            {
                this.Opacity += elapsedTime / DialogControl.blendDuration;
            }

            base.OnUpdate(elapsedTime);
        }
       
        public void Hide()
        {
            this.enabled = false;
            // OnUpdate does not read these references while disabled, since its disabled branch
            // returns first; the next Show sets them again.
            this.speakingObject = null;
            this.dialogText = null;
        }
        

        public bool Enabled { get { return this.enabled; } }
        
        /// <summary>
        /// This reads the background image's size, so it is valid only after Initialize has created
        /// the background.
        /// </summary>
        public override Size Size { get { return this.background.Image.Value.Size; } }

        private void Initialize()
        {
            // The panel starts fully transparent, so the first Show swaps content immediately and
            // then fades in from nothing.
            Opacity = 0;

            this.background = new GraphicalPictureBox(sceneManager);
            background.Image = contentProvider.GetImage("In-Game/Dialog/Dialog Background");
            this.background.ZOrder.RelativeValue = 0;
            Children.Add(background);

            // Only obstructive dialogs add the skip hint. The z-order puts the background at 0,
            // the dialog text at 1, and the hint and thumbnail at 2.
            if (isObstructive)
            {
                this.skipTextBox = new GraphicalTextBox(sceneManager);
                skipTextBox.Font = contentProvider.GetFont("SmallFont");
                skipTextBox.Text = contentProvider.GetGuideText("SkipDialog");
                this.skipTextBox.ZOrder.RelativeValue = 2;
                this.skipTextBox.Anchor = AnchorStyles.None;
                this.skipTextBox.Location = new Vector2(689.0f, 97.0f);
                this.skipTextBox.TextAreaSize = new Size(167, 55);
                skipTextBox.Color = Color.White;
                skipTextBox.Format.VerticalAlignment = TextAlignment.Near;
                skipTextBox.Format.LineAlignment = TextAlignment.Near;
                skipTextBox.Format.ShadowColor = new Color(0, 0, 0, 128);
                Children.Add(skipTextBox);
            }

            this.thumbnail = new GraphicalPictureBox(sceneManager);
            this.thumbnail.Anchor = AnchorStyles.None;
            this.thumbnail.ZOrder.RelativeValue = 2;
            this.thumbnail.Location = new Vector2(27.0f, 28.0f);
            Children.Add(thumbnail);

            this.dialogTextBox = new GraphicalTextBox(sceneManager);           
            dialogTextBox.Font = contentProvider.GetFont("SmallFont");
            this.dialogTextBox.ZOrder.RelativeValue = 1;
            this.dialogTextBox.Anchor = AnchorStyles.None;
            this.dialogTextBox.Location = new Vector2(143.0f, 48.0f);
            this.dialogTextBox.TextAreaSize = new Size(690, 67);
            dialogTextBox.Color = Color.White;
            dialogTextBox.Format.VerticalAlignment = TextAlignment.Near;
            dialogTextBox.Format.LineAlignment = TextAlignment.Far;
            dialogTextBox.Format.ShadowColor = new Color(0, 0, 0, 0);
            Children.Add(dialogTextBox);
        }

        private void UpdateObjectThumbnail()
        {
            Texture2D thumbnailTexture;
            // Characters supply their portrait and items their thumbnail; any other speaker type
            // throws, so Show must be given one of these two.
            if (speakingObject is Character)
            {
                thumbnailTexture = (speakingObject as Character).CharacterProperties.PortraitImage;
            }
            else if (speakingObject is Item)
            {
                thumbnailTexture = (speakingObject as Item).ItemProperties.ThumbnailImage;
            }
            else
            {
                throw new ApplicationException("Unexpected object type: " + speakingObject.GetType());
            }

            // A speaker with no picture clears the thumbnail instead of leaving the previous
            // speaker's picture visible.
            if (thumbnailTexture == null)
            {
                thumbnail.Image = null;
                return;
            }

            thumbnail.Image = new NonLocalizedImage(new SimpleImage(sceneManager.RenderServices, thumbnailTexture));
            // The uniform scale makes the picture 108 units wide: a 216-pixel texture gets 0.5,
            // and a 54-pixel one gets 2.0.
            this.thumbnail.Scale = new Vector2(108.0f / this.thumbnail.Image.Value.Size.Width);
        }       
    }
}
