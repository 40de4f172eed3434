/*
 * Runs a keypad mini-game with a 3x3 grid of buttons for digits 0 to 6 plus an Accept key, a row
 * of up to four digit slots that shows what has been typed, and an optional hearing ring that
 * blinks each pressed key. Each OnUpdate does one of two things: it counts down a success or
 * failure pause started by Accept, or it reads input to move the selection, append a digit or
 * submit the entry. Accept compares the entry against one or more right combinations. A match, or
 * a miss with ExitOnInvalidEntry set, hides the form and sets ExitedBecauseOfAnEntry when the
 * pause ends, while any other miss clears the entry for another try.
 */
namespace FreedomQuest.Episode101.MiniGames
{
    using FreedomQuest.Common.Control;
    using FreedomQuest.Common.Services;
    using FreedomQuest.Common.UI;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SyroZo.GraphicalUI;
    using SyroZo.Utilities;
    using SyroZo.Utilities.Core;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class NumberPanelForm : BaseMiniGameForm
    {
        private const string successCueName = "Effects - NumberPanel Success";
        private const string failureCueName = "Effects - NumberPanel Failure";
        /// <summary>
        /// Sets both the number of digit slots that are built and the longest entry allowed; once
        /// the entry reaches it, CheckForInput locks the selection onto Accept.
        /// </summary>
        private const int maxCombinationLength = 4;

        private GameServices gameServices;
        private bool showHearingRing;

        /// <summary>
        /// All right combinations are checked in list order on Accept; the first one that matches
        /// wins, and its position becomes EnteredCorrectCombinationIndex.
        /// </summary>
        private List<NumberPanelButtons[]> rightCombinations = new List<NumberPanelButtons[]>();
        private bool exitOnInvalidEntry = false;

        /// <summary>
        /// Pause countdowns, in the same units as elapsedTime, that AcceptCombination sets to 2;
        /// while either is positive, OnUpdate skips input and the base update.
        /// </summary>
        private float remainedSuccesTime = 0;
        private float remainedFailureTime = 0;

        private HearingRing hearingRing;

        /// <summary>
        /// Column in X and row in Y, matching the index order of the buttons array; both (1,2) and
        /// (2,2) address the Accept button.
        /// </summary>
        private Point selectedButtonIndex = new Point(0, 0);
        /// <summary>
        /// Stays -1 until EnteredCombinationIsCorrect finds a match; clearing the entry after a
        /// failure does not reset it.
        /// </summary>
        private int enteredCorrectCombinationIndex = -1;
        private float cursorTime;
        private GraphicalPictureBox[] digits = new GraphicalPictureBox[maxCombinationLength];
        /// <summary>
        /// Fixed boxes that the buttons and digit slots are spread evenly across by
        /// GetButtonPosition and GetDigitPosition.
        /// </summary>
        private Rectangle buttonsArea = new Rectangle(448, 241, 386, 386);
        private Rectangle digitsArea = new Rectangle(453, 103, 375, 95);
        /// <summary>
        /// Indexed [column,row]; cells [1,2] and [2,2] hold the same Accept instance, so the bottom
        /// row has only two distinct keys.
        /// </summary>
        private NumberPanelButton[,] buttons = new NumberPanelButton[3,3];
        /// <summary>
        /// Holds digit keys only, because Accept is never appended; GetDigitImage relies on this.
        /// </summary>
        private List<NumberPanelButtons> enteredCombination = new List<NumberPanelButtons>();

        /// <summary>
        /// Builds a form with a single combination; showHearingRing has to be stored before
        /// Initialize runs, because Initialize reads it to decide whether the ring is visible.
        /// </summary>
        public NumberPanelForm(GameServices gameServices, NumberPanelButtons[] rightCombination, bool showHearingRing)
            : base(gameServices)
        {
            this.gameServices = gameServices;
            this.rightCombinations.Add(rightCombination);
            this.showHearingRing = showHearingRing;
            this.Initialize();
        }

        /// <summary>
        /// Keeps the caller's list object itself rather than a copy, and leaves showHearingRing
        /// false, so the hearing ring stays hidden.
        /// </summary>
        public NumberPanelForm(GameServices gameServices, List<NumberPanelButtons[]> rightCombinations)
            : base(gameServices)
        {
            this.gameServices = gameServices;
            this.rightCombinations = rightCombinations;
            this.Initialize();
        }

        public bool ExitOnInvalidEntry
        {
            get
            {
                return this.exitOnInvalidEntry;
            }
            set
            {
                this.exitOnInvalidEntry = value;
            }
        }

        /// <summary>
        /// Not a pure read: on a match it also records the matched index, and reading this property
        /// is what fills EnteredCorrectCombinationIndex.
        /// </summary>
        public bool EnteredCombinationIsCorrect
        {
            get
            {
                for (int i = 0; i < this.rightCombinations.Count; i++)
                {
                    if (this.IsEnteredCombinationEqual(this.rightCombinations[i]))
                    {
                        this.enteredCorrectCombinationIndex = i;
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Set only when a success pause ends, or when a failure pause ends with ExitOnInvalidEntry
        /// on, at the same moment the form is hidden.
        /// </summary>
        public bool ExitedBecauseOfAnEntry
        {
            get;
            private set;
        }

        /// <summary>
        /// Compares the lengths first, so an entry of 3,1 never matches 3,1,4 even though it is a
        /// prefix; after that it compares key by key in order.
        /// </summary>
        private bool IsEnteredCombinationEqual(NumberPanelButtons[] rightCombination)
        {
            if (this.enteredCombination.Count != rightCombination.Length)
            {
                return false;
            }
            for(int i = 0; i < this.enteredCombination.Count; i++)
            {
                if(this.enteredCombination[i] != rightCombination[i])
                {
                    return false;
                }
            }
            return true;
        }

        public int EnteredCorrectCombinationIndex
        {
            get
            {
                return this.enteredCorrectCombinationIndex;
            }
        }

        /// <summary>
        /// The success pause takes priority over the failure pause. Each pause branch clears every
        /// button highlight each frame and returns before base.OnUpdate, so neither input nor the
        /// cursor blink runs during a pause.
        /// </summary>
        protected override void OnUpdate(float elapsedTime)
        {
            if (this.remainedSuccesTime > 0)
            {
                this.remainedSuccesTime -= elapsedTime;
                if (this.remainedSuccesTime <= 0)
                {
                    this.remainedSuccesTime = 0;
                    this.IsVisible = false;
                    this.ExitedBecauseOfAnEntry = true;
                }
                foreach (NumberPanelButton selectableItem in this.buttons)
                {
                    selectableItem.IsSelected = false;
                }
                return;
            }

            if (this.remainedFailureTime > 0)
            {
                this.remainedFailureTime -= elapsedTime;
                if (this.remainedFailureTime <= 0)
                {
                    this.remainedFailureTime = 0;
                    if (!this.exitOnInvalidEntry)
                    {
                        // Resets for a retry: the entry is emptied, the slots are redrawn so slot
                        // 0 shows the cursor, and the selection goes back to key 1 at (0,0).
                        this.enteredCombination.Clear();
                        this.UpdateDigits();
                        this.selectedButtonIndex = new Point(0, 0);
                    }
                    else
                    {
                        this.IsVisible = false;
                        this.ExitedBecauseOfAnEntry = true;
                    }
                }
                foreach(NumberPanelButton selectableItem in this.buttons)
                {
                    selectableItem.IsSelected = false;
                }
                return;
            }

            base.OnUpdate(elapsedTime);
            // Stops here if the base update closed the form, so no input is read after closing.
            if (this.IsClosed)
            {
                return;
            }

            this.CheckForInput();
            this.UpdateCursor(elapsedTime);
        }

        /// <summary>
        /// Movement is clamped at the grid edges rather than wrapping. Every frame all highlights
        /// are cleared and only the selected button is highlighted again.
        /// </summary>
        private void CheckForInput()
        {
            // With four digits entered only Accept can be chosen, so a fifth digit can never be
            // typed.
            if(this.enteredCombination.Count >= maxCombinationLength)
            {
                this.selectedButtonIndex = new Point(2, 2);
            }
            else
            {
                if (this.gameServices.InputServices.IsKeyPressed(GameActionKey.UnitLeft))
                {
                    this.selectedButtonIndex.X--;
                    if (this.selectedButtonIndex.X < 0)
                    {
                        this.selectedButtonIndex.X = 0;
                    }
                    // (1,2) is the left half of Accept, so stepping left from (2,2) would stay on
                    // the same key; this jumps straight to key 0. Example: from (2,2), Left gives
                    // X=1 and then this sets X=0.
                    if (this.selectedButtonIndex.Y == 2 && this.selectedButtonIndex.X == 1)
                    {
                        this.selectedButtonIndex.X = 0;
                    }
                }
                if (this.gameServices.InputServices.IsKeyPressed(GameActionKey.UnitRight))
                {
                    this.selectedButtonIndex.X++;
                    if (this.selectedButtonIndex.X > 2)
                    {
                        this.selectedButtonIndex.X = 2;
                    }
                }
                if (this.gameServices.InputServices.IsKeyPressed(GameActionKey.UnitUp))
                {
                    this.selectedButtonIndex.Y--;
                    if (this.selectedButtonIndex.Y < 0)
                    {
                        this.selectedButtonIndex.Y = 0;
                    }
                }
                if (this.gameServices.InputServices.IsKeyPressed(GameActionKey.UnitDown))
                {
                    this.selectedButtonIndex.Y++;
                    if (this.selectedButtonIndex.Y > 2)
                    {
                        this.selectedButtonIndex.Y = 2;
                    }
                }
            }

            foreach (NumberPanelButton selectableItem in this.buttons)
            {
                selectableItem.IsSelected = false;
            }
            this.SelectedButton.IsSelected = true;
            // Because of the short-circuit &&, Press() is evaluated only when Interaction was
            // pressed, and the key takes effect only when Press() returns true.
            if (this.gameServices.InputServices.IsKeyPressed(GameActionKey.Interaction) &&
                this.SelectedButton.Press())
            {
                if (this.SelectedButton.ButtonType == NumberPanelButtons.ButtonAccept)
                {
                    this.AcceptCombination();
                }
                else
                {
                    this.enteredCombination.Add(this.SelectedButton.ButtonType);
                    // The slots are redrawn after the Add, so the new digit appears and the cursor
                    // moves one slot to the right.
                    this.UpdateDigits();
                    this.hearingRing.Blink(this.SelectedButton.ButtonType);
                }
            }
        }

        /// <summary>
        /// Builds every control once; both constructors call it after their fields are set.
        /// </summary>
        private void Initialize()
        {
            this.OriginalResolution = new Size(1280, 720);
            this.FillScreen = false;
            // Loading background image
            this.BackgroundImage = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Number Panel/Background");

            GraphicalTextBox label1 = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            label1.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            label1.Text = gameServices.UIServices.ContentProvider.GetGuideText("ChangeNumPadChoice");
            label1.Anchor = SyroZo.UI.Forms.AnchorStyles.Bottom;
            label1.ZOrder.RelativeValue = 1;
            label1.Location = new Vector2(880, 600);
            label1.TextAreaSize = new Size(300, 50);
            label1.Format.LineAlignment = SyroZo.UI.TextAlignment.Far;
            label1.Format.VerticalAlignment = SyroZo.UI.TextAlignment.Near;
            label1.Format.ShadowColor = new Color(0x00, 0x00, 0x00, 0x80);
            label1.Color = Color.White;
            this.Controls.Add(label1);

            // Create buttons
            this.buttons[0, 0] = new NumberPanelButton(this.gameServices, NumberPanelButtons.Button1);
            this.buttons[0, 0].Location = this.GetButtonPosition(0, 0);

            this.buttons[1, 0] = new NumberPanelButton(this.gameServices, NumberPanelButtons.Button2);
            this.buttons[1, 0].Location = this.GetButtonPosition(1, 0);

            this.buttons[2, 0] = new NumberPanelButton(this.gameServices, NumberPanelButtons.Button3);
            this.buttons[2, 0].Location = this.GetButtonPosition(2, 0);

            this.buttons[0, 1] = new NumberPanelButton(this.gameServices, NumberPanelButtons.Button4);
            this.buttons[0, 1].Location = this.GetButtonPosition(0, 1);

            this.buttons[1, 1] = new NumberPanelButton(this.gameServices, NumberPanelButtons.Button5);
            this.buttons[1, 1].Location = this.GetButtonPosition(1, 1);

            this.buttons[2, 1] = new NumberPanelButton(this.gameServices, NumberPanelButtons.Button6);
            this.buttons[2, 1].Location = this.GetButtonPosition(2, 1);

            this.buttons[0, 2] = new NumberPanelButton(this.gameServices, NumberPanelButtons.Button0);
            this.buttons[0, 2].Location = this.GetButtonPosition(0, 2);

            // A single shared Accept instance fills both right-hand cells of the bottom row, so
            // selecting either cell highlights and presses the same key.
            this.buttons[1, 2] = this.buttons[2, 2] = new NumberPanelButton(this.gameServices, NumberPanelButtons.ButtonAccept);

            // Only one location is set, for the middle column; GetButtonPosition would map (2,2)
            // to the same spot anyway.
            this.buttons[1, 2].Location = this.GetButtonPosition(1, 2);

            // Add newly created buttons to Form
            foreach (NumberPanelButton button in this.buttons)
            {
                // The foreach visits the shared Accept instance twice, and this check keeps it
                // from being added to Controls a second time.
                if (!this.Controls.Contains(button))
                {
                    button.ZOrder.RelativeValue = 1;
                    this.Controls.Add(button);
                }
            }

            for(int i=0; i<maxCombinationLength; i++)
            {
                this.digits[i] = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
                this.digits[i].ZOrder.RelativeValue = 1;
                this.digits[i].Location = this.GetDigitPosition(i);
                this.Controls.Add(this.digits[i]);
            }

            // Draws the starting state: the cursor in slot 0 and slots 1 to 3 blank.
            this.UpdateDigits();

            this.hearingRing = new HearingRing(this.gameServices);
            this.hearingRing.ZOrder.RelativeValue = 2;
            this.hearingRing.Location = new Vector2(57, 237);
            this.hearingRing.Anchor = SyroZo.UI.Forms.AnchorStyles.None;
            // The ring is visible only when both the hearing-impaired hints option and the
            // constructor flag are on; the list constructor never sets the flag.
            this.hearingRing.IsVisible = this.gameServices.ConfigurationServices.GameOptions.ShowHearingImpairedHints && this.showHearingRing;
            this.Controls.Add(this.hearingRing);
        }

        /// <summary>
        /// Treats (2,2) as (1,2) so that Accept sits in the middle column. The gap is the width (or
        /// height) left over after three buttons, split into two gaps, so column 2 ends flush with
        /// the right edge of the area: X + 2*(w + gap) + w = X + Width.
        /// </summary>
        private Vector2 GetButtonPosition(int xIndex, int yIndex)
        {
            if (yIndex == 2 && xIndex == 2)
            {
                xIndex = 1;
            }

            float separator = (this.buttonsArea.Width - (NumberPanelButton.NormalWidth * 3)) / 2.0f;
            float separator1 = (this.buttonsArea.Height - (NumberPanelButton.NormalHeight * 3)) / 2.0f;
            Vector2 position = new Vector2(this.buttonsArea.X + xIndex * (NumberPanelButton.NormalWidth + separator),
                this.buttonsArea.Y + yIndex * (NumberPanelButton.NormalHeight + separator1));
            return position;
        }

        private Vector2 GetDigitPosition(int index)
        {
            Vector2 position = new Vector2();
            // The gap is computed in integer arithmetic before it becomes a float: (375 - 95*4) /
            // 3 = -5 / 3 = -1. The slots therefore sit 94 pixels apart, at X = 453, 547, 641 and
            // 735, all at Y = 103.
            float separator = (this.digitsArea.Width - (95 * maxCombinationLength)) / (maxCombinationLength - 1);
            position.X = this.digitsArea.X + index * (95 + separator);
            position.Y = this.digitsArea.Y;
            return position;
        }

        /// <summary>
        /// Slots before the entry length show their digit at full opacity. The slot at the entry
        /// length shows the cursor image, whose opacity UpdateCursor animates, and later slots are
        /// blank. With four digits entered, no slot gets the cursor.
        /// </summary>
        private void UpdateDigits()
        {
            for(int i=0; i<maxCombinationLength; i++)
            {
                if (i < this.enteredCombination.Count)
                {
                    this.digits[i].Image = this.GetDigitImage(this.enteredCombination[i]);
                    this.digits[i].Opacity = 1;
                }
                else if (i == this.enteredCombination.Count)
                {
                    this.digits[i].Image = this.gameServices.UIServices.ContentProvider.GetImage(
                        "Mini-Games/Number Panel/Cursor");
                }
                else
                {
                    this.digits[i].Image = null;
                }
            }
        }

        /// <summary>
        /// Maps each digit key to its numeral image; Accept and any other value throw, but
        /// CheckForInput never appends Accept to the entry.
        /// </summary>
        private SyroZo.UI.Localization.ILocalizedContent<SyroZo.UI.IImage> GetDigitImage(NumberPanelButtons digit)
        {
            switch(digit)
            {
                case NumberPanelButtons.Button0:
                    return this.gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Number Panel/Number 0");
                case NumberPanelButtons.Button1:
                    return this.gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Number Panel/Number 1");
                case NumberPanelButtons.Button2:
                    return this.gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Number Panel/Number 2");
                case NumberPanelButtons.Button3:
                    return this.gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Number Panel/Number 3");
                case NumberPanelButtons.Button4:
                    return this.gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Number Panel/Number 4");
                case NumberPanelButtons.Button5:
                    return this.gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Number Panel/Number 5");
                case NumberPanelButtons.Button6:
                    return this.gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Number Panel/Number 6");
                default:
                    throw new ApplicationException("Unexpected digit: " + digit);
            }
        }

        /// <summary>
        /// Sets the cursor slot's opacity to |sin(2t)|/2, which ranges from 0 to 0.5 and repeats
        /// every pi/2; cursorTime is pulled back by pi so it stays bounded. Example: t = pi/4 gives
        /// sin(pi/2) = 1 and opacity 0.5, while t = pi/2 gives 0. It returns early at four digits
        /// because slot index 4 is outside the digits array.
        /// </summary>
        private void UpdateCursor(float elapsedTime)
        {
            if(this.enteredCombination.Count >= maxCombinationLength)
            {
                return;
            }
            const float cursorDiff = MathHelper.Pi;
            this.cursorTime += elapsedTime;
            if(this.cursorTime > cursorDiff)
            {
                this.cursorTime -= cursorDiff;
            }
            this.digits[this.enteredCombination.Count].Opacity = (float)Math.Abs(Math.Sin(this.cursorTime * 2)) / 2;
        }

        /// <summary>
        /// Plays the success or failure cue and starts a 2-unit pause; OnUpdate applies the result
        /// (hide, retry or exit) when that pause runs out. Reading EnteredCombinationIsCorrect here
        /// also records the matched index.
        /// </summary>
        private void AcceptCombination()
        {
            if(this.EnteredCombinationIsCorrect)
            {
                this.gameServices.AudioServices.AudioManager.PlayCue(successCueName);
                this.remainedSuccesTime = 2;
                return;
            }

            this.gameServices.AudioServices.AudioManager.PlayCue(failureCueName);
            this.remainedFailureTime = 2;
        }

        /// <summary>
        /// Returns the button under the selection, with X as column and Y as row, so (0,2) is key
        /// 0.
        /// </summary>
        private NumberPanelButton SelectedButton
        {
            get
            {
                return this.buttons[this.selectedButtonIndex.X, this.selectedButtonIndex.Y];
            }
        }
    }
}
