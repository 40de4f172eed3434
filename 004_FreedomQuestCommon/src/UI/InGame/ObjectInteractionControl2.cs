/*
 * Extends the interaction panel, on its second background layout, with a second picture and
 * message for an object in hand, placed above the base layout's row. Show records the hand object
 * and its message, and forces a fresh fade and swap whenever the hand object reference differs
 * from the last call. Otherwise the base class decides from the interactable object and its text.
 * At swap time the overridden thumbnail update fills in the hand message, lets the base set the
 * interactable object's picture, then sets the hand picture.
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
using FreedomQuest.Common.Characters;

namespace FreedomQuest.Common.UI.InGame
{
    //--------------------------------------------------------
    //   ObjectControl2
    //--------------------------------------------------------
    #region Object Control2
    internal class ObjectInteractionControl2 : ObjectInteractionControl
    {
        /// <summary>
        /// These are kept here because the base class's copies are private; both are assigned
        /// before Initialize uses them.
        /// </summary>
        private SceneManager sceneManager;
        private LocalizedContentProvider contentProvider;
        //--------------------------------------------------------
        private GameObject objectInHand;
        private ILocalizedContent<string> objectInHandTextMessage;
        //--------------------------------------------------------
        private GraphicalPictureBox thumbnail;
        private GraphicalTextBox textMessageBox;

        public ObjectInteractionControl2(SceneManager sceneManager, LocalizedContentProvider contentProvider)
            : base(sceneManager, contentProvider, 2)
        {
            this.sceneManager = sceneManager;
            this.contentProvider = contentProvider;
            // This runs after the base constructor has finished its own setup, so base.Offset is
            // already computed.
            Initialize();
        }
        
        public void Show(GameObject interactableObject, ILocalizedContent<string> interactableObjectTextMessage, GameObject objectInHand, ILocalizedContent<string> objectInHandTextMessage)
        {
            // References are compared, so a different hand object, or a switch between null and an
            // object, restarts the animation even when the interactable object and text are
            // unchanged.
            bool newData = !(this.objectInHand == objectInHand);

            this.objectInHand = objectInHand;
            this.objectInHandTextMessage = objectInHandTextMessage;

            ShowControl(interactableObject, interactableObjectTextMessage, newData);
        }


        protected override void UpdateObjectThumbnail()
        {
            // The hand message is assigned before the null check, so a call with no hand object
            // still sets this text box.
            textMessageBox.Text = objectInHandTextMessage;
            base.UpdateObjectThumbnail();

            if (objectInHand == null) return;

            Texture2D thumbnailTexture;
            if (objectInHand is Character)
            {
                thumbnailTexture = (objectInHand as Character).CharacterProperties.PortraitImage;
            }
            else if (objectInHand is Item)
            {
                thumbnailTexture = (objectInHand as Item).ItemProperties.ThumbnailImage;
            }
            else
            {
                throw new ApplicationException("Unexpected object type: " + objectInHand.GetType());
            }

            thumbnail.Image = new NonLocalizedImage(new SimpleImage(sceneManager.RenderServices, thumbnailTexture));
            // This scales the hand picture to 63 units wide, smaller than the main thumbnail's
            // 104, so a 126-pixel texture gets 0.5.
            this.thumbnail.Scale = new Vector2(63.0f / this.thumbnail.Image.Value.Size.Width);
        }

        private void Initialize()
        {
            this.thumbnail = new GraphicalPictureBox(sceneManager);
            this.thumbnail.Location = new Vector2(108.0f, 24.0f) - base.Offset;
            this.thumbnail.Anchor = AnchorStyles.None;
            this.thumbnail.ZOrder.RelativeValue = 1;           
            Children.Add(thumbnail);

            this.textMessageBox = new GraphicalTextBox(sceneManager);
            textMessageBox.Font = contentProvider.GetFont("SmallFont");
            this.textMessageBox.ZOrder.RelativeValue = 2;
            this.textMessageBox.Anchor = AnchorStyles.None;
            this.textMessageBox.Location = new Vector2(176.0f, 29.0f) - base.Offset;
            this.textMessageBox.TextAreaSize = new Size(215, 55);
            textMessageBox.Color = Color.White;
            textMessageBox.Format.VerticalAlignment = TextAlignment.Near;
            textMessageBox.Format.LineAlignment = TextAlignment.Near;
            textMessageBox.Format.ShadowColor = new Color(0, 0, 0, 0);
            Children.Add(textMessageBox);
        }
    }
    #endregion
}
