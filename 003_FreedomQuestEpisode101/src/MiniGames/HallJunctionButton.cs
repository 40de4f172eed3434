/*
 * Models one fan-direction button of the junction box circuit, drawn as a normal image, an on
 * image, a selection frame and a usage hint, all added to the parent's children. The button is on
 * only when both connected junction lines exist and are on. UpdateState recomputes that, Update
 * shows or hides the on image from it, and Click plays a click or error sound and reports whether
 * the press counts. Location and IsSelected write straight to the visuals, which Initialize
 * creates in the constructor.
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
    class HallJunctionButton : ICircuitPart
    {
        public enum ButtonType
        {
            FanCCW, FanStopped, FanCW
        }

        GameServices gameServices;
        CollectionControl parent;

        ButtonType type;
        /// <summary>
        /// Two slots, one per side of the button; UpdateState needs both filled and on.
        /// </summary>
        JunctionLine[] connectedLines = new JunctionLine[2];

        Vector2 location;
        bool isSelected;
        bool isOn;

        GraphicalPictureBox normalImage;
        GraphicalPictureBox onImage;
        GraphicalPictureBox selectionImage;

        MultiInstanceSoundCue clickSound;
        MultiInstanceSoundCue errorSound;

        GraphicalTextBox selectionTextBox;


        // Constructor _________________________________________
        public HallJunctionButton(GameServices gameServices, CollectionControl parent, ButtonType type)
        {
            this.gameServices = gameServices;
            this.parent = parent;
            this.type = type;

            Initialize();
        }


        // Properties ___________________________________________

        public ButtonType Type { get { return type; } }
        public Vector2 Location
        {
            get { return location; }
            // Every visual gets the same location, so moving the button moves its images and hint
            // together.
            set { location = value; normalImage.Location = value; onImage.Location = value; selectionImage.Location = value; selectionTextBox.Location = value; }
        }
        public bool IsSelected
        {
            get { return isSelected; }
            set 
            { 
                isSelected = value;

                // The selection frame is toggled through opacity while the hint text is toggled
                // through visibility.
                if (isSelected) 
                    selectionImage.Opacity = 1.0f;
                else
                    selectionImage.Opacity = 0;

                selectionTextBox.IsVisible = isSelected; 
            }
        }
        public JunctionLine[] ConnectedLines
        {
            get { return connectedLines; }
            set { connectedLines = value; }
        }

        /// <summary>
        /// Click does not change the button's state; the return value tells the caller whether the
        /// press took effect.
        /// </summary>
        public bool Click()
        {
            if (isOn)
            {
                clickSound.PlayNewInstance();
                return true;
            }
            else
            {
                errorSound.PlayNewInstance();
                return false;
            }
        }

        public bool IsOn
        {
            get { return isOn; }
            set { isOn = value; }
        }

        public bool UpdateState()
        {
            // With lines (on, null) or (on, off) the button is off; only (on, on) turns it on. The
            // method always returns false.
            isOn = connectedLines[0] != null && connectedLines[0].IsOn && connectedLines[1] != null && connectedLines[1].IsOn;
            return false;
        }

        public void Update(float elapsedTime)
        {
            // Opacity jumps straight between 0 and 1 with no fade.
            if (isOn)
                onImage.Opacity = 1.0f;
            else
                onImage.Opacity = 0.0f;
        }

        // Helper methods _______________________________________
        private void Initialize()
        {
            var sceneMan = gameServices.GraphicsServices.SceneManager;

            // Both cues are created with a null emitter.
            clickSound = new MultiInstanceSoundCue("Effects - JunctionBox ButtonClick", null, gameServices.AudioServices);
            clickSound.Volume = 1;

            errorSound = new MultiInstanceSoundCue("Effects - JunctionBox ButtonError", null, gameServices.AudioServices);
            errorSound.Volume = 1;

            normalImage = new GraphicalPictureBox(sceneMan);
            // Top anchoring scales the images uniformly with the parent's resolution.
            normalImage.Anchor = AnchorStyles.Top;
            // Z-orders 3, 4 and 5 stack the on image over the normal image, with the selection
            // frame and hint above both.
            normalImage.ZOrder.RelativeValue = 3;

            onImage = new GraphicalPictureBox(sceneMan);
            onImage.Anchor = AnchorStyles.Top;
            onImage.Opacity = 0;
            onImage.ZOrder.RelativeValue = 4;

            switch (type)
            {
                case ButtonType.FanCCW:
                    normalImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/FanCCWNormal");
                    onImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/FanCCWON");
                    break;
                case ButtonType.FanStopped:
                    normalImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/FanStoppedNormal");
                    onImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/FanStoppedON");
                    break;
                case ButtonType.FanCW:
                    normalImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/FanCWNormal");
                    onImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/FanCWON");
                    break;
                // An unknown type throws after the sounds and the first two picture boxes exist
                // but before anything is added to the parent.
                default: throw new ApplicationException("Invalid junction button type.");
            }
            // Center is half the image size using integer division, so a 101-pixel-wide image gets
            // 50.
            normalImage.Center = new Vector2(normalImage.Image.Value.Size.Width / 2, normalImage.Image.Value.Size.Height / 2);
            parent.Children.Add(normalImage);

            onImage.Center = new Vector2(onImage.Image.Value.Size.Width / 2, onImage.Image.Value.Size.Height / 2);
            parent.Children.Add(onImage);


            selectionImage = new GraphicalPictureBox(sceneMan);
            selectionImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/ButtonSelection");
            selectionImage.Center = new Vector2(selectionImage.Image.Value.Size.Width / 2, selectionImage.Image.Value.Size.Height / 2);
            selectionImage.ZOrder.RelativeValue = 5;
            selectionImage.Opacity = 0;
            parent.Children.Add(selectionImage);

            selectionTextBox = new GraphicalTextBox(sceneMan);
            selectionTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            // The hint text is the usage text for the Interaction input action.
            selectionTextBox.Text = gameServices.UIServices.ContentProvider.GetUsageText("", Common.Configuration.GameInputActions.Interaction);
            selectionTextBox.ZOrder.RelativeValue = 5;
            // The hint area is half the normal image in each direction, so a 128x96 image gives a
            // 64x48 text area.
            selectionTextBox.TextAreaSize = new SyroZo.Utilities.Core.Size((int)(normalImage.Image.Value.Size.Width * .5f), (int)(normalImage.Image.Value.Size.Height * .5f));
            selectionTextBox.Format.LineAlignment = TextAlignment.Near;
            selectionTextBox.Format.VerticalAlignment = TextAlignment.Near;
            selectionTextBox.Format.ShadowColor = Color.TransparentBlack;
            selectionTextBox.IsVisible = false;
            parent.Children.Add(selectionTextBox);            
        }
    }
}
