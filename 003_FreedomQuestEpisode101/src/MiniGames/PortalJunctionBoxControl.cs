/*
 * Runs the junction box mini-game: a 7×3 selection grid with switch groups on both sides of a
 * middle column of three buttons, joined by lines and timed by a timeline. Each update first reads
 * input, which moves the highlight, turns the selected switch or clicks the selected button. It
 * then advances the timeline and rebuilds power from scratch. Every part is switched off, switches
 * and lines are updated until none reports a change, and buttons are re-evaluated on each pass.
 * Animations run last. ExitReason becomes non-null when a lit button is clicked or the timeline
 * reports a timeout exit.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Audio;
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.GraphicalUI;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.Utilities.Core;
using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.Control;
using FreedomQuest.Common.Services;

namespace FreedomQuest.Episode101.MiniGames
{
    class PortalJunctionBoxControl : CollectionControl
    {
        #region Fields

        GameServices gameServices;

        /// <summary>
        /// Fixed layout size returned by Size.
        /// </summary>
        Size size = new Size(1280, 720);

        /// <summary>
        /// Selection starts at column 0, row 1, which holds the left Start switch.
        /// </summary>
        int selectedXIndex;
        int selectedYIndex = 1;

        List<JunctionSwitch> switchs = new List<JunctionSwitch>();
        List<JunctionLine> lines = new List<JunctionLine>();
        List<PortalJunctionButton> buttons = new List<PortalJunctionButton>();
        /// <summary>
        /// Every switch, line and button, used for the per-frame reset and the animation pass.
        /// </summary>
        List<ICircuitPart> circuitParts = new List<ICircuitPart>();

        /// <summary>
        /// Columns 0–2 hold the left switches, column 3 the buttons and columns 4–6 the right
        /// switches. Every cell is filled, so any part that is not a button is a JunctionSwitch.
        /// </summary>
        ICircuitPart[,] selectableParts = new ICircuitPart[7, 3];

        JunctionBoxTimeLine timeLine;

        /// <summary>
        /// Corners of the layout area. GetJunctionPosition splits its width into 7 steps of about
        /// 132.4 px and its height into 3 steps of about 125.3 px.
        /// </summary>
        readonly Vector2 upperLeft = new Vector2(177, 132);
        readonly Vector2 lowerRight = new Vector2(1104, 508);
        #endregion

        #region Constructor
        /// <summary>
        /// Initialize must run first, because ResetToFirstButton reads the switches from
        /// selectableParts.
        /// </summary>
        public PortalJunctionBoxControl(GameServices gameServices)
        {
            this.gameServices = gameServices;
            Initialize();
            ResetToFirstButton();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Null while play continues; set when a click or the timeline ends the game, and never
        /// cleared here.
        /// </summary>
        public PortalJunctionBoxForm.ExitReasons? ExitReason
        {
            get;
            private set;
        }

        public override Size Size
        {
            get
            {
                return size;
            }
        }
        #endregion

        #region Protected Methods

        protected override void OnUpdate(float elapsedTime)
        {
            CheckForUserInput();

            // While any switch is turning, the timeline runs in fast mode for that frame.
            bool isOneTurning = false;
            for (int i = 0; i < switchs.Count; i++)
            {
                if (switchs[i].IsTurning)
                {
                    isOneTurning = true;
                }
            }
            timeLine.FastModeEnabled = isOneTurning;
            timeLine.Update(elapsedTime);

            // Checked after input, so a timeout reported in the same frame as a winning click
            // overwrites that click's reason.
            if (timeLine.IsTimeOutExit)
            {
                ExitReason = PortalJunctionBoxForm.ExitReasons.TimeOut;
            }

            // Update the circuit state.
            for (int i = 0; i < circuitParts.Count; i++)
            {
                // Power is rebuilt from nothing each frame; Start switches ignore the off
                // assignment and seed the propagation.
                circuitParts[i].IsOn = false;
            }
            bool hasChanged = true;
            // Repeats until a whole pass over switches and lines reports no change. Buttons always
            // return false and only recompute from their lines, so they never extend the loop but
            // see the state left by the last pass.
            while (hasChanged)
            {
                hasChanged = false;

                #region JunctionSwitchs

                for (int i = 0; i < switchs.Count; i++)
                {
                    if (switchs[i].UpdateState())
                    {
                        hasChanged = true;
                    }
                }
                #endregion

                #region JunctionLines

                for (int i = 0; i < lines.Count; i++)
                {
                    if (lines[i].UpdateState())
                    {
                        hasChanged = true;
                    }
                }
                #endregion

                #region Buttons

                for (int i = 0; i < buttons.Count; i++)
                {
                    buttons[i].UpdateState();
                }
                #endregion
            }

            // Animations.
            for (int i = 0; i < circuitParts.Count; i++)
            {
                // Runs after propagation, so visuals reflect this frame's settled circuit.
                circuitParts[i].Update(elapsedTime);
            }
            
            base.OnUpdate(elapsedTime);
        }
        #endregion

        #region Private Methods

        private void CheckForUserInput()
        {
            // Clears the highlight on the current cell before the index moves; it is set again
            // below only while input is still accepted.
            SetSelection(false);

            // After a timeout or an exit reason, nothing stays highlighted and input is ignored.
            if (timeLine.IsTimeOut || ExitReason.HasValue)
            {
                return;
            }

            if (gameServices.InputServices.IsKeyPressed(GameActionKey.UnitLeft))
            {
                selectedXIndex--;
            }
            if (gameServices.InputServices.IsKeyPressed(GameActionKey.UnitRight))
            {
                selectedXIndex++;
            }
            if (gameServices.InputServices.IsKeyPressed(GameActionKey.UnitUp))
            {
                selectedYIndex--;
            }
            if (gameServices.InputServices.IsKeyPressed(GameActionKey.UnitDown))
            {
                selectedYIndex++;
            }

            #region Validate Index

            // Clamped to the grid, 0..6 and 0..2; the float clamp result is cast back to int.
            selectedXIndex = (int)MathHelper.Clamp(selectedXIndex, 0, selectableParts.GetLength(0) - 1);
            selectedYIndex = (int)MathHelper.Clamp(selectedYIndex, 0, selectableParts.GetLength(1) - 1);
            #endregion

            SetSelection(true);

            if (gameServices.InputServices.IsKeyPressed(GameActionKey.Interaction))
            {
                ICircuitPart selectedPart = selectableParts[selectedXIndex, selectedYIndex];
                // A lit button ends the game with the matching exit reason, since ButtonType
                // values 0–2 line up with the first three ExitReasons.
                if (selectedPart is PortalJunctionButton)
                {
                    PortalJunctionButton selectedButton = selectedPart as PortalJunctionButton;
                    if (selectedButton.Click())
                    {
                        ExitReason = (PortalJunctionBoxForm.ExitReasons)selectedButton.Type;
                    }
                }
                else
                {
                    JunctionSwitch selectedSwitch = selectedPart as JunctionSwitch;
                    // timeLine.Start is called only when Turn returns true, so blocked or ignored
                    // turns do not start it.
                    if (selectedSwitch.Turn())
                    {
                        timeLine.Start();
                    }
                }
            }
        }
        
        #region Initialize

        private void Initialize()
        {
            GraphicalPictureBox backImage = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            backImage.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/Layout");
            Children.Add(backImage);
            
            #region Buttons
            // ButtonType comes from the loop index: row 0 PortalDoor, row 1 SafeDoor, row 2
            // Portal.
            for (int i = 0; i < 3; i++)
            {
                PortalJunctionButton button = new PortalJunctionButton(gameServices, this, (PortalJunctionButton.ButtonType)i);
                button.Location = GetButtonPosition(i);
                buttons.Add(button);
                circuitParts.Add(button);
                selectableParts[3, i] = button;
            }
            #endregion

            #region Nodes

            #region Left
            // Left switches use position columns 0–2 and grid columns 0–2; the switch at (0,1) is
            // the Start.
            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    JunctionSwitch junctionSwitch = new JunctionSwitch(gameServices, this);
                    junctionSwitch.Location = GetJunctionPosition(x, y);
                    if (x == 0 && y == 1)
                    {
                        junctionSwitch.Type = JunctionSwitch.JunctionTypes.Start;
                    }
                    switchs.Add(junctionSwitch);
                    circuitParts.Add(junctionSwitch);
                    selectableParts[x, y] = junctionSwitch;
                }
            }
            #endregion
            #region Right
            // Right switches use position columns 5–7 but are stored one grid column lower (4–6).
            // The buttons sit between them, midway between position columns 3 and 4. Position
            // (7,1) becomes the Start at grid (6,1).
            for (int x = 5; x < 8; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    JunctionSwitch junctionSwitch = new JunctionSwitch(gameServices, this);
                    junctionSwitch.Location = GetJunctionPosition(x, y);
                    if (x == 7 && y == 1)
                    {
                        junctionSwitch.Type = JunctionSwitch.JunctionTypes.Start;
                    }
                    switchs.Add(junctionSwitch);
                    circuitParts.Add(junctionSwitch);
                    selectableParts[x - 1, y] = junctionSwitch;
                }
            }
            #endregion
            #endregion

            #region Lines

            #region Left
            // Each left horizontal line joins grid (x,y) to (x+1,y), so the x = 2 lines end at the
            // buttons. Vertical lines join (x,y) to (x,y+1) for rows 0 and 1.
            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    JunctionLine lineHorizontal = new JunctionLine(gameServices, this);
                    lineHorizontal.Location = GetJunctionPosition(x, y);
                    lines.Add(lineHorizontal);
                    circuitParts.Add(lineHorizontal);
                    // Connect it.
                    ConnectLine(lineHorizontal, x, y, x + 1, y);

                    if (y < 2)
                    {
                        JunctionLine lineVertical = new JunctionLine(gameServices, this);
                        lineVertical.Location = GetJunctionPosition(x, y);
                        lineVertical.RotationAngle = (float)(Math.PI / 2);
                        lines.Add(lineVertical);
                        circuitParts.Add(lineVertical);
                        // Connect it.
                        ConnectLine(lineVertical, x, y, x, y + 1);
                    }
                }
            }
            #endregion
            #region Right
            // Right horizontal line x joins grid (x-1,y) to (x,y), so the x = 4 line starts at a
            // button and is nudged 10 px left. Verticals are drawn at position column x+1 to match
            // the right switches' offset.
            for (int x = 4; x < 7; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    JunctionLine lineHorizontal = new JunctionLine(gameServices, this);
                    lineHorizontal.Location = GetJunctionPosition(x, y);
                    if (x == 4)
                    {
                        lineHorizontal.Location -= new Vector2(10, 0);
                    }
                    lines.Add(lineHorizontal);
                    circuitParts.Add(lineHorizontal);
                    // Connect it.
                    ConnectLine(lineHorizontal, x - 1, y, x, y);

                    if (y < 2)
                    {
                        JunctionLine lineVertical = new JunctionLine(gameServices, this);
                        lineVertical.Location = GetJunctionPosition(x + 1, y);
                        lineVertical.RotationAngle = (float)(Math.PI / 2);
                        lines.Add(lineVertical);
                        circuitParts.Add(lineVertical);
                        // Connect it.
                        ConnectLine(lineVertical, x, y, x, y + 1);
                    }
                }
            }
            #endregion
            #endregion

            // The timeline runs along the bottom edge, from position (0,3) to (7,3), both at y =
            // 508.
            timeLine = new JunctionBoxTimeLine(gameServices, this, GetJunctionPosition(0, 3), GetJunctionPosition(7, 3), 45);
        }

        /// <summary>
        /// Example: (2,1) gives x = 177 + 132.43·2 ≈ 441.9 and y = 132 + 125.33 ≈ 257.3.
        /// </summary>
        private Vector2 GetJunctionPosition(int xIndex, int yIndex)
        {
            float x = upperLeft.X + (lowerRight.X - upperLeft.X) / 7 * xIndex;
            float y = upperLeft.Y + (lowerRight.Y - upperLeft.Y) / 3 * yIndex;
            return new Vector2(x, y);
        }

        /// <summary>
        /// Buttons are centred at x = (177 + 1104) / 2 = 640.5, between the two switch groups, with
        /// the same row spacing as the switches.
        /// </summary>
        private Vector2 GetButtonPosition(int index)
        {
            float x = (lowerRight.X + upperLeft.X) / 2;
            float y = upperLeft.Y + (lowerRight.Y - upperLeft.Y) / 3 * index;
            return new Vector2(x, y);
        }

        /// <summary>
        /// Setting CurrentAngle snaps each switch with no animation, and unlisted switches keep
        /// angle 0. With these angles, open ends chain from each Start to the row 0 button. On the
        /// left the chain runs (0,1)→(0,0)→(1,0)→(1,1)→(2,1)→(2,0)→button. On the right it runs
        /// (6,1)→(6,0)→(5,0)→(5,1)→(4,1)→(4,0)→button.
        /// </summary>
        private void ResetToFirstButton()
        {
            ((JunctionSwitch)selectableParts[0, 0]).CurrentAngle = 1; // Must be 1.
            ((JunctionSwitch)selectableParts[1, 0]).CurrentAngle = 2; // Must be 2.
            ((JunctionSwitch)selectableParts[1, 1]).CurrentAngle = 0; // Must be 0.
            ((JunctionSwitch)selectableParts[2, 0]).CurrentAngle = 1; // Must be 1.
            ((JunctionSwitch)selectableParts[2, 1]).CurrentAngle = 3; // Must be 3.
            ((JunctionSwitch)selectableParts[4, 0]).CurrentAngle = 2; // Must be 2.
            ((JunctionSwitch)selectableParts[4, 1]).CurrentAngle = 0; // Must be 0.
            ((JunctionSwitch)selectableParts[5, 0]).CurrentAngle = 1; // Must be 1.
            ((JunctionSwitch)selectableParts[5, 1]).CurrentAngle = 3; // Must be 3.
            ((JunctionSwitch)selectableParts[6, 0]).CurrentAngle = 2; // Must be 2.
        }

        /// <summary>
        /// The else-branch cast relies on every non-button cell holding a JunctionSwitch.
        /// </summary>
        private void SetSelection(bool value)
        {
            ICircuitPart selectedPart = selectableParts[selectedXIndex, selectedYIndex];
            if (selectedPart is PortalJunctionButton)
            {
                ((PortalJunctionButton)selectedPart).IsSelected = value;
            }
            else
            {
                ((JunctionSwitch)selectedPart).IsSelected = value;
            }
        }

        /// <summary>
        /// firstDirection is the side of part1 that faces part2; every call here moves along one
        /// axis only. Example: (0,0)→(1,0) gives Right for part1 and Left for part2. (2,0)→(2,1)
        /// gives Down then Up, because row indices grow downward on screen.
        /// </summary>
        private void ConnectLine(JunctionLine line, int xIndex1, int yIndex1, int xIndex2, int yIndex2)
        {
            ICircuitPart part1 = selectableParts[xIndex1, yIndex1];
            ICircuitPart part2 = selectableParts[xIndex2, yIndex2];

            JunctionSwitch.JunctionDirections firstDirection = JunctionSwitch.JunctionDirections.Left;
            if (xIndex2 > xIndex1)
            {
                firstDirection = JunctionSwitch.JunctionDirections.Right;
            }
            if (xIndex2 < xIndex1)
            {
                firstDirection = JunctionSwitch.JunctionDirections.Left;
            }
            if (yIndex2 > yIndex1)
            {
                firstDirection = JunctionSwitch.JunctionDirections.Down;
            }
            if (yIndex2 < yIndex1)
            {
                firstDirection = JunctionSwitch.JunctionDirections.Up;
            }

            JunctionSwitch.JunctionDirections secondDirection = JunctionSwitch.JunctionDirections.Left;
            if (firstDirection == JunctionSwitch.JunctionDirections.Left)
            {
                secondDirection = JunctionSwitch.JunctionDirections.Right;
            }
            if (firstDirection == JunctionSwitch.JunctionDirections.Right)
            {
                secondDirection = JunctionSwitch.JunctionDirections.Left;
            }
            if (firstDirection == JunctionSwitch.JunctionDirections.Up)
            {
                secondDirection = JunctionSwitch.JunctionDirections.Down;
            }
            if (firstDirection == JunctionSwitch.JunctionDirections.Down)
            {
                secondDirection = JunctionSwitch.JunctionDirections.Up;
            }

            // The line stores its ends in call order, with part1 in slot 0.
            line.ConnectedParts[0] = part1;
            line.ConnectedParts[1] = part2;
            
            #region Add To Part 1

            AddLine(part1, line, firstDirection);
            #endregion

            #region Add To Part 2

            AddLine(part2, line, secondDirection);
            #endregion
        }

        private void AddLine(ICircuitPart part, JunctionLine line, JunctionSwitch.JunctionDirections direction)
        {
            if (part is PortalJunctionButton)
            {
                PortalJunctionButton button = (PortalJunctionButton)part;
                // Buttons take lines in arrival order; left lines are built first, so slot 0 is
                // the left line and slot 1 the right.
                if (button.ConnectedLines[0] == null)
                {
                    button.ConnectedLines[0] = line;
                }
                else
                {
                    button.ConnectedLines[1] = line;
                }
            }
            else
            {
                JunctionSwitch junctionSwitch = (JunctionSwitch)part;
                // Each switch side holds at most one line; wiring a second line to the same side
                // throws.
                if (junctionSwitch.ConnectedLines[(int)direction] != null)
                {
                    throw new ApplicationException();
                }
                junctionSwitch.ConnectedLines[(int)direction] = line;
            }
        }
        #endregion
        #endregion
    }
}
