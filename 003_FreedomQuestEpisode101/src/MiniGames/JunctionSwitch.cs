/*
 * A rotatable junction tile in the junction box mini-game that passes power between up to four
 * attached lines. Its type fixes which sides are open in the unrotated pose. currentAngle, in
 * quarter turns, maps each screen-side slot of connectedLines onto one of those sides. The box
 * control sets IsOn, calls UpdateState repeatedly to spread power to attached lines, then calls
 * Update to animate. Turn starts a quarter-turn animation, and the new angle takes effect for
 * connections only once that animation ends. All visuals are created on construction and added to
 * the parent control.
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
    class JunctionSwitch : ICircuitPart
    {
        #region Fields
        GameServices gameServices;

        CollectionControl parent;

        private JunctionTypes type = JunctionTypes.L;

        /// <summary>
        /// Open sides for the unrotated pose, indexed by JunctionDirections;
        /// UpdateConnectionIndices rebuilds it whenever Type is set.
        /// </summary>
        private bool[] connectionIndices = new bool[4];

        Vector2 location = new Vector2();

        bool isSelected = false;

        /// <summary>
        /// Quarter turns from the unrotated pose, kept in 0..3 and drawn as currentAngle × π/2
        /// radians.
        /// </summary>
        int currentAngle = 0;

        float brightness = 1;

        bool isOn = false;

        /// <summary>
        /// Indexed by screen-side direction (JunctionDirections), not by pose side; a null slot
        /// means no line on that side.
        /// </summary>
        JunctionLine[] connectedLines = new JunctionLine[4];

        // Images
        GraphicalPictureBox background;

        // Animation.
        float turnTime = 0.5f;
        /// <summary>
        /// Length of one quarter-turn animation. turnTime starts equal to it, so a new switch is
        /// not turning. Turn resets turnTime to 0, and IsTurning is true while turnTime is below
        /// this value.
        /// </summary>
        readonly float timeNeededForATurn = 0.5f;

        // Sound.
        MultiInstanceSoundCue rotationSound;

        GraphicalPictureBox selectionImage;
        GraphicalTextBox selectionTextBox;
        #endregion

        #region Contructor

        /// <summary>
        /// Initialize adds all visuals to parent and sets Type to L, so every setter that touches
        /// the visuals is usable as soon as construction returns.
        /// </summary>
        public JunctionSwitch(GameServices gameServices, CollectionControl parent)
        {
            this.gameServices = gameServices;
            this.parent = parent;
            Initialize();
        }
        #endregion

        #region Properties

        public JunctionTypes Type
        {
            get
            {
                return type;
            }

            set
            {
                // Changing the type swaps the image and rebuilds the open sides; the current angle
                // is kept.
                type = value;
                UpdateImage();
                UpdateConnectionIndices();
            }
        }

        public float Brightness
        {
            get
            {
                return brightness;
            }

            set
            {
                // Clamped to 0..1 and applied as an equal grey tint on all three channels; for
                // example 0.5 tints by (0.5, 0.5, 0.5).
                value = MathHelper.Clamp(value, 0, 1);
                brightness = value;
                background.TintColor = new Color(new Vector3(value));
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
                // The selection overlay and hint text share the background's location, so they
                // move with it.
                location = value;
                background.Location = value;
                selectionImage.Location = value;
                selectionTextBox.Location = value;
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

        public bool IsTurning
        {
            get
            {
                // True from a successful Turn until Update has accumulated timeNeededForATurn of
                // elapsed time.
                return turnTime < timeNeededForATurn;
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
                // Selection shows or hides the overlay and the hint text together.
                isSelected = value;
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

        public int CurrentAngle
        {
            get
            {
                return currentAngle;
            }

            set
            {
                // Out-of-range values are clamped, not wrapped: -1 becomes 0 and 5 becomes 3.
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 3)
                {
                    value = 3;
                }

                currentAngle = value;
                // Snaps the image to the new angle, for example 3 gives 1.5π. Setting turnTime to
                // the full length cancels any turn in progress without the angle step Update would
                // have applied.
                background.RotationAngle = (float)currentAngle / 2 * MathHelper.Pi;
                turnTime = timeNeededForATurn;
            }
        }
        #endregion

        #region ICircuitPart members

        public bool IsOn
        {
            get
            {
                // A Start switch always reports on and its setter forces true, so the control's
                // per-frame reset to off never turns it off.
                if (type == JunctionTypes.Start)
                {
                    return true;
                }
                return isOn;
            }

            set
            {
                if (type == JunctionTypes.Start)
                {
                    value = true;
                }
                isOn = value;
            }
        }

        public bool UpdateState()
        {
            // Reads the field rather than IsOn; for Start both agree, because the setter has
            // already stored true.
            if (!isOn)
            {
                return false;
            }

            bool hasChanged = false;

            bool hasAnyLine = false;
            // Slot i is a screen side, and GetUnRotatedIndex turns it into the pose side to test.
            // Example: an L switch (open Up and Right unrotated) at angle 1 is open at screen
            // Right (1-1=0) and Down (2-1=1).
            for (int i = 0; i < 4; i++)
            {
                if (connectionIndices[GetUnRotatedIndex(i)] && connectedLines[i] != null && connectedLines[i].IsOn)
                {
                    hasAnyLine = true;
                }
            }

            // Power flows out only if an open side already has a lit line, or the switch is a
            // Start. A switch that is on but touches lit lines only on closed sides lights
            // nothing.
            if (hasAnyLine ||
                type == JunctionTypes.Start)
            {
                for (int i = 0; i < 4; i++)
                {
                    // Only lines that are off are switched on and counted, so a settled circuit
                    // returns false and the control's propagation loop can stop.
                    if (connectionIndices[GetUnRotatedIndex(i)] && LineOffExits(i))
                    {
                        connectedLines[i].IsOn = true;
                        hasChanged = true;
                    }
                }
            }

            return hasChanged;
        }

        /// <summary>
        /// Advances the turn animation only; connections keep using the old angle until the turn
        /// completes.
        /// </summary>
        public void Update(float elapsedTime)
        {
            if (IsTurning)
            {
                // Clamped so the last frame lands exactly on the full turn. Example: at angle 1
                // with turnTime 0.25 the image is drawn at π/2 + 0.5·π/2 = 3π/4.
                turnTime = MathHelper.Clamp(turnTime + elapsedTime, 0, timeNeededForATurn);
                background.RotationAngle = (float)currentAngle / 2 * MathHelper.Pi + turnTime / timeNeededForATurn / 2 * MathHelper.Pi;
                // At the end the angle steps up one quarter and wraps 3 to 0. The drawn angle of
                // 2π matches angle 0, so there is no visual jump.
                if (!IsTurning) // End of animation.
                {
                    currentAngle++;
                    if (currentAngle >= 4)
                    {
                        currentAngle = 0;
                    }
                }
            }
        }
        #endregion

        #region Public Methods

        public bool Turn()
        {
            // Start, Timer and Reset switches cannot be turned and return false, so the control
            // does not start its timeline for them.
            if (type == JunctionTypes.Reset ||
                type == JunctionTypes.Start ||
                type == JunctionTypes.Timer)
            {
                return false;
            }

            // A turn already in progress must finish first; presses during the animation are
            // ignored.
            if (IsTurning)
            {
                return false;
            }

            turnTime = 0;
            rotationSound.PlayNewInstance();
            return true;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Order matters here. UpdateImage must run before background.Center is computed from the
        /// image. The visuals must also exist before Type is set, because its setter calls
        /// UpdateImage.
        /// </summary>
        private void Initialize()
        {
            rotationSound = new MultiInstanceSoundCue("Effects - JunctionBox Rotate", null, gameServices.AudioServices);
            rotationSound.Volume = 1.0f;

            background = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            background.Anchor = AnchorStyles.Center;
            background.ZOrder.RelativeValue = 3;
            // Uses the field's default type L here, so there is an image to size the pivot from.
            UpdateImage();
            // Pivot at the image centre so RotationAngle turns the tile in place.
            background.Center = new Vector2(background.Image.Value.Size.Width / 2, background.Image.Value.Size.Height / 2);
            parent.Children.Add(background);

            selectionImage = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            selectionImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/JunctionSelection");
            selectionImage.Center = new Vector2(selectionImage.Image.Value.Size.Width / 2, selectionImage.Image.Value.Size.Height / 2);
            selectionImage.ZOrder.RelativeValue = 4;
            selectionImage.Opacity = 0.0f;
            parent.Children.Add(selectionImage);

            selectionTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            selectionTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            selectionTextBox.Text = gameServices.UIServices.ContentProvider.GetUsageText("", GameInputActions.Interaction);
            selectionTextBox.ZOrder.RelativeValue = 5;
            // Hint text area is 70% of the tile image size.
            selectionTextBox.TextAreaSize = new Size((int)(background.Image.Value.Size.Width * 0.7f), (int)(background.Image.Value.Size.Height * 0.7f));
            selectionTextBox.Format.LineAlignment = SyroZo.UI.TextAlignment.Near;
            selectionTextBox.Format.VerticalAlignment = SyroZo.UI.TextAlignment.Near;
            selectionTextBox.Format.ShadowColor = Color.TransparentBlack;
            selectionTextBox.IsVisible = false;
            parent.Children.Add(selectionTextBox);

            // Sets the open sides for L; until this runs, every connectionIndices entry is false.
            Type = JunctionTypes.L;
        }

        /// <summary>
        /// An unknown enum value throws here, which makes the Type setter throw before connection
        /// indices are rebuilt.
        /// </summary>
        private void UpdateImage()
        {
            switch (type)
            {
                case JunctionTypes.Start:
                    {
                        background.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/JunctionStart");
                    }
                    break;
                case JunctionTypes.Straight:
                    {
                        background.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/JunctionStraight");
                    }
                    break;
                case JunctionTypes.L:
                    {
                        background.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/JunctionL");
                    }
                    break;
                case JunctionTypes.Triway:
                    {
                        background.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/JunctionTriway");
                    }
                    break;
                case JunctionTypes.Timer:
                    {
                        background.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/JunctionTimer");
                    }
                    break;
                case JunctionTypes.Reset:
                    {
                        background.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/JunctionReset");
                    }
                    break;
                default:
                    {
                        throw new ApplicationException("Invalid junction type.");
                    }
            }
        }

        /// <summary>
        /// Timer and Reset match no case, so all four sides stay closed and such switches never
        /// pass power.
        /// </summary>
        private void UpdateConnectionIndices()
        {
            // Reset.
            for (int i = 0; i < 4; i++)
            {
                connectionIndices[i] = false;
            }

            switch (type)
            {
                case JunctionTypes.Start:
                    {
                        connectionIndices[0] = true;
                        connectionIndices[1] = true;
                        connectionIndices[2] = true;
                        connectionIndices[3] = true;
                    }
                    break;
                case JunctionTypes.Straight:
                    {
                        connectionIndices[0] = true;
                        connectionIndices[2] = true;
                    }
                    break;
                case JunctionTypes.L:
                    {
                        connectionIndices[0] = true;
                        connectionIndices[1] = true;
                    }
                    break;
                case JunctionTypes.Triway:
                    {
                        connectionIndices[0] = true;
                        connectionIndices[1] = true;
                        connectionIndices[3] = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Same test as the integer overload, keyed by JunctionDirections.
        /// </summary>
        private bool LineOffExits(JunctionDirections direction)
        {
            JunctionLine line = connectedLines[(int)direction];
            if (line != null && !line.IsOn)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when a line is attached on that screen side and it is currently off; an empty
        /// slot returns false.
        /// </summary>
        private bool LineOffExits(int directionIndex)
        {
            JunctionLine line = connectedLines[directionIndex];
            if (line != null && !line.IsOn)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a pose side to its screen side by adding the angle modulo 4; for example Left (3)
        /// at angle 2 gives 5-4 = 1, Right.
        /// </summary>
        private int GetRotatedIndex(int directionIndex)
        {
            int index = directionIndex + currentAngle;
            if (index >= 4)
            {
                index -= 4;
            }
            return index;
        }

        /// <summary>
        /// Inverse of GetRotatedIndex, mapping a screen side back to the pose side; for example Up
        /// (0) at angle 1 gives -1+4 = 3, Left.
        /// </summary>
        private int GetUnRotatedIndex(int directionIndex)
        {
            int index = directionIndex - currentAngle;
            if (index < 0)
            {
                index += 4;
            }
            return index;
        }
        #endregion

        #region Embedded Types

        /// <summary>
        /// Values double as indices into the four-slot arrays. The Up, Right, Down, Left order
        /// means adding the angle moves a side clockwise by quarter turns.
        /// </summary>
        public enum JunctionDirections
        {
            Up = 0,
            Right = 1,
            Down = 2,
            Left = 3
        }

        /// <summary>
        /// Start is always on and open on all sides; Timer and Reset cannot turn and have no open
        /// sides.
        /// </summary>
        public enum JunctionTypes
        {
            Start,
            Straight,
            L,
            Triway,
            Timer,
            Reset
        }
        #endregion
    }
}
