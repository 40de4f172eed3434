/*
 * Runs the junction-box mini-game on a 1280x720 board. The board has rotatable switches on the
 * left and right, a middle column of three buttons, lines joining neighbouring parts, and a time
 * line along the bottom. Initialize places the parts in a 7 by 3 selection grid and wires each
 * line to its two ends, and the constructor then sets the starting switch angles. Each OnUpdate
 * reads the direction and interaction keys, advances the time line, clears every part's IsOn, and
 * lets switches and lines pass power to one another until nothing changes. Only then does each
 * part update its picture.
 */
namespace FreedomQuest.Episode101.MiniGames
{
    using FreedomQuest.Common.Control;
    using FreedomQuest.Common.Services;
    using SyroZo.GraphicalUI;
    using SyroZo.UI.Forms;
    using SyroZo.Utilities.Core;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents the control for the HallJunctionBoxForm.
    /// </summary>
    internal class HallJunctionBoxControl : CollectionControl
    {
        #region Data Members

        private GameServices gameServices;
        private Size size = new Size(1280, 720);
        /// <summary>
        /// Each part is held twice: in its own typed list for the power pass, and in circuitParts
        /// for clearing IsOn and for the per-frame Update.
        /// </summary>
        private List<JunctionSwitch> switchs = new List<JunctionSwitch>();
        private List<JunctionLine> lines = new List<JunctionLine>();
        private List<HallJunctionButton> buttons = new List<HallJunctionButton>();
        private List<ICircuitPart> circuitParts = new List<ICircuitPart>();
        /// <summary>
        /// Serves as both the selection grid and the wiring index. Columns 0 to 2 hold the left
        /// switches, column 3 the three buttons, and columns 4 to 6 the right switches, with rows 0
        /// to 2 running top to bottom. ConnectLine looks parts up here, so the grid must be filled
        /// before any line is made.
        /// </summary>
        private ICircuitPart[,] selectableParts = new ICircuitPart[7, 3];
        /// <summary>
        /// The highlight starts at grid cell [0, 1], which is the left start switch.
        /// </summary>
        private int selectedXIndex = 0;
        private int selectedYIndex = 1;
        /// <summary>
        /// Corners of the board area. GetJunctionPosition and GetButtonPosition spread positions
        /// between them.
        /// </summary>
        private readonly Vector2 upperLeft = new Vector2(177, 132);
        private readonly Vector2 lowerRight = new Vector2(1104, 508);
        private JunctionBoxTimeLine timeLine;

        #endregion

        #region Constructors

        public HallJunctionBoxControl(GameServices gameServices)
        {
            this.gameServices = gameServices;
            this.Initialize();

            // Needs Initialize to have filled selectableParts, because it casts grid entries to
            // JunctionSwitch.
            this.ResetToFirstButton();
        }

        #endregion

        #region Public Properties
        
        public override Size Size
        {
            get { return this.size; }
        }

        /// <summary>
        /// Null while the game is running. Once it is set, by a button press or a time-out,
        /// CheckForUserInput ignores all keys.
        /// </summary>
        public HallJunctionBoxForm.ExitReasons? ExitReason { get; private set; }

        #endregion

        #region Protected Methods

        protected override void OnUpdate(float elapsedTime)
        {
            this.CheckForUserInput();

            bool fastMode = false;

            // The time line runs in fast mode on any frame where at least one switch is still
            // turning.
            for (int i = 0; i < this.switchs.Count; i++)
            {

                if (this.switchs[i].IsTurning)
                {
                    fastMode = true;
                }
                
            }

            this.timeLine.FastModeEnabled = fastMode;

            // Update the timeLine
            this.timeLine.Update(elapsedTime);

            // Checked after input, so a time-out on the same frame as a button press overwrites
            // the button's exit reason.
            if (this.timeLine.IsTimeOutExit)
            {
                this.ExitReason = HallJunctionBoxForm.ExitReasons.TimeOut;
            }


            // Unset the state of all the entities
            for (int i = 0; i < circuitParts.Count; i++)
            {
                // Power is recomputed from scratch each frame, so a part stays lit only if the
                // pass below reaches it again.
                circuitParts[i].IsOn = false;
            }


            // Update states, repeat as long as any object returns done = false.
            bool somethingUpdated = true;

            // Repeats full passes until a pass in which no switch or line reports turning
            // something on. Buttons are updated on every pass, but their result does not keep the
            // loop going.
            while (somethingUpdated)
            {
                somethingUpdated = false;

                // UpdateState Switches
                for (int i = 0; i < this.switchs.Count; i++)
                {
                    if (this.switchs[i].UpdateState())
                    {
                        somethingUpdated = true;
                    }
                }

                // UpdateState Lines
                for (int i = 0; i < this.lines.Count; i++)
                {
                    if (this.lines[i].UpdateState())
                    {
                        somethingUpdated = true;
                    }
                }

                // UpdateState Buttons
                for (int i = 0; i < this.buttons.Count; i++)
                {
                    this.buttons[i].UpdateState();
                }
            }

            // Let each item update
            for (int i = 0; i < this.circuitParts.Count; i++)
            {
                // Pictures are updated only after the power state for this frame has settled.
                this.circuitParts[i].Update(elapsedTime);
            }

            base.OnUpdate(elapsedTime);
        }

        #endregion

        #region Private Methods

        private void CheckForUserInput()
        {
            // Clears the highlight before moving it. On the early return below it stays cleared,
            // so nothing is highlighted once the game has ended.
            this.SetSelection(false);

            if (this.timeLine.IsTimeOut || this.ExitReason != null)
            {
                return;
            }

            if (this.gameServices.InputServices.IsKeyPressed(GameActionKey.UnitLeft))
            {
                this.selectedXIndex--;
            }

            if (this.gameServices.InputServices.IsKeyPressed(GameActionKey.UnitRight))
            {
                this.selectedXIndex++;
            }

            if (this.gameServices.InputServices.IsKeyPressed(GameActionKey.UnitUp))
            {
                this.selectedYIndex--;
            }

            if (this.gameServices.InputServices.IsKeyPressed(GameActionKey.UnitDown))
            {
                this.selectedYIndex++;
            }

            // Clamping keeps the selection inside the 7 by 3 grid. For example, pressing left at
            // column 0 gives -1, which is clamped back to 0, and pressing down at row 2 gives 3,
            // which is clamped to 2.
            this.selectedXIndex = (int)MathHelper.Clamp(this.selectedXIndex, 0, this.selectableParts.GetLength(0) - 1);
            this.selectedYIndex = (int)MathHelper.Clamp(this.selectedYIndex, 0, this.selectableParts.GetLength(1) - 1);

            this.SetSelection(true);

            if (this.gameServices.InputServices.IsKeyPressed(GameActionKey.Interaction))
            {
                ICircuitPart item = this.selectableParts[this.selectedXIndex, this.selectedYIndex];

                if (item is HallJunctionButton)
                {
                    HallJunctionButton button = item as HallJunctionButton;

                    if (button.Click())
                    {
                        // Relies on each ButtonType value matching the ExitReasons value with the
                        // same number.
                        this.ExitReason = (HallJunctionBoxForm.ExitReasons)button.Type;
                    }
                }
                else
                {
                    JunctionSwitch junctionSwitch = (item as JunctionSwitch);

                    // A successful turn starts the time line. What Start does on later turns is up
                    // to JunctionBoxTimeLine.
                    if (junctionSwitch.Turn())
                    {
                        this.timeLine.Start();
                    }
                }
            }
        }

        private void Initialize()
        {
            // Added to Children before any part's image.
            GraphicalPictureBox background = new GraphicalPictureBox(this.gameServices.GraphicsServices.SceneManager);
            background.Image = this.gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/Layout");
            this.Children.Add(background);

            // Add buttons
            for (int i = 0; i < 3; i++)
            {
                // Button i goes to grid cell [3, i], so its row index and its ButtonType value are
                // the same number.
                HallJunctionButton button = new HallJunctionButton(this.gameServices, this, (HallJunctionButton.ButtonType)i);
                button.Location = this.GetButtonPosition(i);
                this.buttons.Add(button);
                this.circuitParts.Add(button);
                this.selectableParts[3, i] = button;
            }

            // Add switches
            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    JunctionSwitch jswitch = new JunctionSwitch(this.gameServices, this);
                    jswitch.Location = this.GetJunctionPosition(x, y);
                    // Display position (0, 1), grid cell [0, 1], is the left start switch.
                    if (x == 0 && y == 1)
                    {
                        jswitch.Type = JunctionSwitch.JunctionTypes.Start;
                    }
                    this.switchs.Add(jswitch);
                    this.circuitParts.Add(jswitch);

                    this.selectableParts[x, y] = jswitch;
                }
            }
            // The right switches sit at display columns 5 to 7 but are stored at grid columns 4 to
            // 6, which leaves display columns 3 and 4 around the buttons. The right start switch
            // is at display (7, 1), grid cell [6, 1].
            for (int x = 5; x < 8; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    JunctionSwitch jswitch = new JunctionSwitch(this.gameServices, this);
                    jswitch.Location = this.GetJunctionPosition(x, y);
                    if (x == 7 && y == 1)
                    {
                        jswitch.Type = JunctionSwitch.JunctionTypes.Start;
                    }
                    this.switchs.Add(jswitch);
                    this.circuitParts.Add(jswitch);

                    this.selectableParts[x - 1, y] = jswitch;
                }
            }


            // Add lines
            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    JunctionLine jl;

                    jl = new JunctionLine(this.gameServices, this);
                    jl.Location = this.GetJunctionPosition(x, y);
                    this.lines.Add(jl);
                    this.circuitParts.Add(jl);

                    this.ConnectLine(jl, x, y, x + 1, y);

                    if (y < 2)
                    {
                        jl = new JunctionLine(this.gameServices, this);
                        jl.Location = this.GetJunctionPosition(x, y);
                        jl.RotationAngle = MathHelper.PiOver2;
                        this.lines.Add(jl);
                        this.circuitParts.Add(jl);

                        this.ConnectLine(jl, x, y, x, y + 1);
                    }
                }
            }
            // The right lines mirror the left ones. Each horizontal line joins grid column x - 1
            // to x, so x = 4 joins the buttons to the first right column, and its picture is
            // shifted 10 pixels left. Vertical lines are drawn at display column x + 1, which
            // matches where the switch of grid column x is drawn.
            for (int x = 4; x < 7; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    JunctionLine jl;

                    jl = new JunctionLine(this.gameServices, this);
                    jl.Location = this.GetJunctionPosition(x, y);
                    if (x == 4)
                    {
                        jl.Location -= new Vector2(10, 0);
                    }
                    this.lines.Add(jl);
                    this.circuitParts.Add(jl);

                    this.ConnectLine(jl, x - 1, y, x, y);

                    if (y < 2)
                    {
                        jl = new JunctionLine(this.gameServices, this);
                        jl.Location = this.GetJunctionPosition(x + 1, y);
                        jl.RotationAngle = MathHelper.PiOver2;
                        this.lines.Add(jl);
                        this.circuitParts.Add(jl);

                        this.ConnectLine(jl, x, y, x, y + 1);
                    }
                }
            }

            // The time line spans display columns 0 to 7 on row 3, which is the bottom edge of the
            // board area.
            this.timeLine = new JunctionBoxTimeLine(this.gameServices, this, this.GetJunctionPosition(0, 3), this.GetJunctionPosition(7, 3), 60);
        }

        private Vector2 GetJunctionPosition(int xIndex, int yIndex)
        {
            // Columns are (1104 - 177) / 7, about 132.4 pixels apart, and rows are (508 - 132) /
            // 3, about 125.3 pixels apart. For example, display (1, 1) lands at about (309.4,
            // 257.3).
            float x = this.upperLeft.X + (this.lowerRight.X - this.upperLeft.X) / 7 * xIndex;
            float y = this.upperLeft.Y + (this.lowerRight.Y - this.upperLeft.Y) / 3 * yIndex;

            return new Vector2(x, y);
        }

        private Vector2 GetButtonPosition(int index)
        {
            // All buttons share one x, the board's midpoint of 640.5, and use the same row spacing
            // as the switches.
            float x = (this.lowerRight.X + this.upperLeft.X) / 2;
            float y = this.upperLeft.Y + (this.lowerRight.Y - this.upperLeft.Y) / 3 * index;

            return new Vector2(x, y);
        }

        /// <summary>
        /// Sets fixed starting angles for ten of the eighteen switches. The others keep the angle
        /// JunctionSwitch gives them.
        /// </summary>
        private void ResetToFirstButton()
        {
            (this.selectableParts[0, 0] as JunctionSwitch).CurrentAngle = 1;
            (this.selectableParts[1, 0] as JunctionSwitch).CurrentAngle = 2;
            (this.selectableParts[1, 1] as JunctionSwitch).CurrentAngle = 0;
            (this.selectableParts[2, 0] as JunctionSwitch).CurrentAngle = 1;
            (this.selectableParts[2, 1] as JunctionSwitch).CurrentAngle = 3;
            (this.selectableParts[4, 0] as JunctionSwitch).CurrentAngle = 2;
            (this.selectableParts[4, 1] as JunctionSwitch).CurrentAngle = 0;
            (this.selectableParts[5, 0] as JunctionSwitch).CurrentAngle = 1;
            (this.selectableParts[5, 1] as JunctionSwitch).CurrentAngle = 3;
            (this.selectableParts[6, 0] as JunctionSwitch).CurrentAngle = 2;
        }

        private void SetSelection(bool value)
        {
            // Initialize fills every grid cell, so the item is either a button or a switch.
            ICircuitPart item = this.selectableParts[this.selectedXIndex, this.selectedYIndex];
            if (item is HallJunctionButton)
            {
                (item as HallJunctionButton).IsSelected = value;
            }
            else
            {
                (item as JunctionSwitch).IsSelected = value;
            }
        }

        private void ConnectLine(JunctionLine line, int xIndex1, int yIndex1, int xIndex2, int yIndex2)
        {

            ICircuitPart item1 = this.selectableParts[xIndex1, yIndex1];
            ICircuitPart item2 = this.selectableParts[xIndex2, yIndex2];

            // direction is the side of item1 the line leaves from, and direction2 is the opposite
            // side at item2. For example, joining [0, 1] to [1, 1] gives Right at the first switch
            // and Left at the second, and joining [2, 0] to [2, 1] gives Down and Up.
            JunctionSwitch.JunctionDirections direction = JunctionSwitch.JunctionDirections.Left;
            if (xIndex2 > xIndex1) direction = JunctionSwitch.JunctionDirections.Right;
            if (xIndex2 < xIndex1) direction = JunctionSwitch.JunctionDirections.Left;
            if (yIndex2 > yIndex1) direction = JunctionSwitch.JunctionDirections.Down;
            if (yIndex2 < yIndex1) direction = JunctionSwitch.JunctionDirections.Up;

            JunctionSwitch.JunctionDirections direction2 = JunctionSwitch.JunctionDirections.Left;
            if (direction == JunctionSwitch.JunctionDirections.Left) direction2 = JunctionSwitch.JunctionDirections.Right;
            if (direction == JunctionSwitch.JunctionDirections.Right) direction2 = JunctionSwitch.JunctionDirections.Left;
            if (direction == JunctionSwitch.JunctionDirections.Up) direction2 = JunctionSwitch.JunctionDirections.Down;
            if (direction == JunctionSwitch.JunctionDirections.Down) direction2 = JunctionSwitch.JunctionDirections.Up;

            line.ConnectedParts[0] = item1;
            line.ConnectedParts[1] = item2;
            this.AddLine(item1, line, direction);
            this.AddLine(item2, line, direction2);
        }

        /// <summary>
        /// A button fills slot 0 and then slot 1, which fits the one line it gets from each side. A
        /// switch has one slot per direction, so wiring a second line to an occupied side throws
        /// ApplicationException while the board is being built.
        /// </summary>
        private void AddLine(ICircuitPart part, JunctionLine line, JunctionSwitch.JunctionDirections direction)
        {
            if (part is HallJunctionButton)
            {
                HallJunctionButton junctionButton = (part as HallJunctionButton);

                if (junctionButton.ConnectedLines[0] == null)
                {
                    junctionButton.ConnectedLines[0] = line;
                }
                else
                {
                    junctionButton.ConnectedLines[1] = line;
                }
            }
            else
            {
                JunctionSwitch jswitch = (part as JunctionSwitch);

                if (jswitch.ConnectedLines[(int)direction] != null)
                {
                    throw new ApplicationException();
                }
                jswitch.ConnectedLines[(int)direction] = line;
            }
        }


        #endregion
    }
}
