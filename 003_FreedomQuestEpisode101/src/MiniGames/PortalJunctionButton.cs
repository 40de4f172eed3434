/*
 * A selectable button in the junction box that lights only when both lines wired to it are on, and
 * reports through Click whether it may end the game. The box control fills its two line slots.
 * Each propagation pass calls UpdateState to read them, and Update then shows or hides the lit
 * overlay. Initialize creates the base image, lit overlay, selection overlay and hint text and
 * adds them to the parent, and Location moves them together.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Audio;
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.GraphicalUI;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.Utilities.Core;
using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.Services;

namespace FreedomQuest.Episode101.MiniGames
{
    class PortalJunctionButton : ICircuitPart
    {
        #region Fields
        GameServices gameServices;
        
        CollectionControl parent;

        ButtonType type;

        Vector2 location = new Vector2();

        bool isSelected = false;

        bool isOn = false;

        GraphicalPictureBox normalImage;
        GraphicalPictureBox onImage;
        GraphicalPictureBox selectionImage;

        MultiInstanceSoundCue clickSound; 
        MultiInstanceSoundCue errorSound;

        GraphicalTextBox selectionTextBox;

        /// <summary>
        /// Two slots, one for the line from each switch group.
        /// </summary>
        JunctionLine[] connectedLines = new JunctionLine[2];
        #endregion

        #region Constructor
        /// <summary>
        /// Type is stored before Initialize because it selects the images.
        /// </summary>
        public PortalJunctionButton(GameServices gameServices,
                                    CollectionControl parent,
                                    ButtonType type)
        {
            this.gameServices = gameServices;
            this.parent = parent;
            this.type = type;
            Initialize();
        }
        #endregion

        #region Properties

        public ButtonType Type
        {
            get
            {
                return type;
            }
        }
        
        public Vector2 Location
        {
            get
            {
                return location;
            }

            set
            {
                // All four visuals share one location.
                location = value;
                normalImage.Location = value;
                onImage.Location = value;
                selectionImage.Location = value;
                selectionTextBox.Location = value;
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }

            set
            {
                isSelected = value;
                // The highlight shows or hides the selection overlay and the hint text together.
                if (isSelected)
                {
                    selectionImage.Opacity = 1.0f;
                }
                else
                {
                    selectionImage.Opacity = 0.0f;
                }
                selectionTextBox.IsVisible = isSelected;
            }
        }

        public JunctionLine[] ConnectedLines
        {
            get
            {
                return connectedLines;
            }

            set
            {
                connectedLines = value;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// When lit, plays the click sound and returns true. Otherwise plays the error sound and
        /// returns false, so an unlit button never ends the game.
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
            }
            return false;
        }

        #endregion

        #region ICircuitPart members

        public bool IsOn
        {
            get
            {
                return isOn;
            }

            // Written by the control to reset power each frame; UpdateState recomputes it.
            set
            {
                isOn = value;
            }
        }

        public bool UpdateState()
        {
            // Lit only if both slots hold lines and both are on; an empty slot counts as off. It
            // always returns false, so the button never keeps the control's propagation loop
            // running.
            isOn = connectedLines[0] != null && connectedLines[0].IsOn && connectedLines[1] != null && connectedLines[1].IsOn;
            return false;
        }

        public void Update(float elapsedTime)
        {
            // The base image stays visible; the lit state shows as the on overlay drawn above it
            // at z 4.
            if (isOn)
            {
                onImage.Opacity = 1;
            }
            else
            {
                onImage.Opacity = 0;
            }
        }
        #endregion

        #region private Methods

        /// <summary>
        /// Images must be assigned in the switch before their centres are computed from image size.
        /// An unknown ButtonType throws before anything is added to the parent.
        /// </summary>
        private void Initialize()
        {
            clickSound = new MultiInstanceSoundCue("Effects - JunctionBox ButtonClick", null, gameServices.AudioServices);
            clickSound.Volume = 1.0f;

            errorSound = new MultiInstanceSoundCue("Effects - JunctionBox ButtonError", null, gameServices.AudioServices);
            errorSound.Volume = 1.0f;

            normalImage = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            normalImage.Anchor = AnchorStyles.Center;
            normalImage.ZOrder.RelativeValue = 3;


            onImage = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            onImage.Anchor = AnchorStyles.Center;
            onImage.Opacity = 0;
            onImage.ZOrder.RelativeValue = 4;
            switch (type)
            {
                case ButtonType.PortalDoor:
                    {
                        normalImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/PortalDoorNormal");
                        onImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/PortalDoorON");
                    }
                    break;
                case ButtonType.SafeDoor:
                    {
                        normalImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/SafeDoorNormal");
                        onImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/SafeDoorON");
                    }
                    break;
                case ButtonType.Portal:
                    {
                        normalImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/PortalNormal");
                        onImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/PortalON");
                    }
                    break;
                default:
                    {
                        throw new ApplicationException("Invalid junction button type.");
                    }
            }

            // Pivot at the image centre, matching the centred anchor.
            normalImage.Center = new Vector2(normalImage.Image.Value.Size.Width / 2, normalImage.Image.Value.Size.Height / 2);
            parent.Children.Add(normalImage);

            onImage.Center = new Vector2(onImage.Image.Value.Size.Width / 2, onImage.Image.Value.Size.Height / 2);
            parent.Children.Add(onImage);

            selectionImage = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            selectionImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/ButtonSelection");
            selectionImage.Center = new Vector2(selectionImage.Image.Value.Size.Width / 2, selectionImage.Image.Value.Size.Height / 2);
            selectionImage.ZOrder.RelativeValue = 5;
            selectionImage.Opacity = 0.0f;
            parent.Children.Add(selectionImage);

            selectionTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            selectionTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            selectionTextBox.Text = gameServices.UIServices.ContentProvider.GetUsageText("", GameInputActions.Interaction);
            selectionTextBox.ZOrder.RelativeValue = 5;
            // Hint text area is half the base image size.
            selectionTextBox.TextAreaSize = new Size((int)(normalImage.Image.Value.Size.Width * 0.5f), (int)(normalImage.Image.Value.Size.Height * 0.5f));
            selectionTextBox.Format.LineAlignment = TextAlignment.Near;
            selectionTextBox.Format.VerticalAlignment = TextAlignment.Near;
            selectionTextBox.Format.ShadowColor = Color.TransparentBlack;
            selectionTextBox.IsVisible = false;
            parent.Children.Add(selectionTextBox);
        }
        #endregion

        #region Embedded Types

        /// <summary>
        /// The order is used by index when buttons are created per row and when a type is cast to
        /// PortalJunctionBoxForm.ExitReasons.
        /// </summary>
        public enum ButtonType
        {
            PortalDoor,
            SafeDoor,
            Portal
        }

        #endregion
    }
}
