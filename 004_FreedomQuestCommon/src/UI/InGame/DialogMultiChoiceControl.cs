/*
 * Shows a framed multiple-choice dialog panel with the speaking character's portrait, up to five
 * choice lines, a guide hint and an indicator beside the selected row. Show stores the character
 * and choices and raises a pending-data flag. Each OnUpdate then fades the panel out, and only
 * once Opacity has reached zero are the portrait, texts and indicator rebuilt and the flag
 * cleared; later updates fade it back in. Hide drops the data and lets updates fade the panel out.
 * The SelectedIndex setter moves the indicator at once, clamped to the stored choice list, so Show
 * must have been called first.
 */
namespace FreedomQuest.Common.UI.InGame
{
    using System;
    using System.Collections.Generic;

    using FreedomQuest.Common.Characters;
    using FreedomQuest.Common.Configuration;
    using FreedomQuest.Common.Story;
    using FreedomQuest.Common.UI.Localization;
    using SyroZo.GraphicalUI;
    using SyroZo.SceneManagement;
    using SyroZo.SceneManagement.RenderManagement;
    using SyroZo.UI;
    using SyroZo.UI.Forms;
    using SyroZo.Utilities.Core;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// A control used to show information that arises as a result from a multiple-choice conversation.
    /// </summary>
    public class DialogMultiChoiceControl : CollectionControl
    {
        /// <summary>
        /// The maximum number of choices.
        /// </summary>
        public const int MaxNumberOfChoices = 5;

        /// <summary>
        /// Each update moves Opacity by elapsedTime / 0.5, so at 60 updates per second it changes
        /// by about 0.033 per frame, and a fade from 1 to 0 takes 30 frames.
        /// </summary>
        private const float blendDuration = 0.5f;                   // In seconds.

        private readonly SceneManager sceneManager;
        private readonly LocalizedContentProvider contentProvider;

        private Character speakingCharacter;
        private IList<DialogChoice> dialogChoices;
        /// <summary>
        /// Set by Show; while true, OnUpdate keeps fading out and postpones the content swap until
        /// Opacity is no longer above zero.
        /// </summary>
        private bool newData;
        /// <summary>
        /// True between Show and Hide; decides whether OnUpdate fades toward shown or hidden.
        /// </summary>
        private bool enabled;
        private int selectedIndex;
        private GraphicalPictureBox background;
        private GraphicalPictureBox portrait;
        private GraphicalTextBox guideTextBox;
        /// <summary>
        /// Region of the background holding the choice rows; after the 20-unit margins each of the
        /// five rows is (273 - 40) / 5 = 46.6 units tall, starting at y = 67.
        /// </summary>
        private RectangleF textArea = new RectangleF(223, 47, 590, 273);
        /// <summary>
        /// Column left of the choice rows where the indicator sits; its 253-unit height split five
        /// ways gives rows 50.6 units apart, also starting at y = 67.
        /// </summary>
        private RectangleF selectedIndexTextArea = new RectangleF(135, 67, 83, 253);
        private Vector2 margin = new Vector2(20, 20);
        /// <summary>
        /// One text box per possible choice, created once in Initialize and reused by every Show.
        /// </summary>
        private GraphicalTextBox[] choiceTextBoxes = new GraphicalTextBox[DialogMultiChoiceControl.MaxNumberOfChoices];
        private GraphicalTextBox selectedIndexTextBox;

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogMultiChoiceControl"/> class.
        /// </summary>
        /// <param name="sceneManager">The scene manager to be used for rendering.</param>
        /// <param name="contentProvider">The content provider for getting the control's textures and fonts and for localizing.</param>
        public DialogMultiChoiceControl(SceneManager sceneManager, LocalizedContentProvider contentProvider)
        {
            this.sceneManager = sceneManager;
            this.contentProvider = contentProvider;
            this.Initialize();
        }

        /// <summary>
        /// Displays new dialog option choices.
        /// </summary>
        /// <param name="speakingCharacter">The character with whom the player is conversing with. May not be <b>null</b>.</param>
        /// <param name="dialogChoices">The dialog choices. May not be <b>null</b>.</param>
        public void Show(Character speakingCharacter, IList<DialogChoice> dialogChoices)
        {
            // Both arguments are checked before any field changes, so a failed call leaves the
            // previous dialog state in place.
            if (speakingCharacter == null)
            {
                throw new ArgumentNullException("speakingCharacter");
            }

            if (dialogChoices == null)
            {
                throw new ArgumentNullException("dialogChoices");
            }

            this.speakingCharacter = speakingCharacter;
            this.dialogChoices = dialogChoices;
            // A new set of choices starts with the first one selected; the indicator itself moves
            // only when the deferred refresh runs in OnUpdate.
            this.selectedIndex = 0;
            this.newData = true;
            this.enabled = true;
        }

        /// <summary>
        /// Hides the options.
        /// </summary>
        public void Hide()
        {
            this.enabled = false;
            this.speakingCharacter = null;
            this.dialogChoices = null;
        }

        /// <summary>
        /// Called when [update].
        /// </summary>
        /// <param name="elapsedTime">The amount of seconds elapsed from last update.</param>
        protected override void OnUpdate(float elapsedTime)
        {
            // Disabled: only fade out; the last texts stay in their boxes until a later Show
            // replaces them.
            if (!this.enabled)
            {
                this.Opacity -= elapsedTime / DialogMultiChoiceControl.blendDuration;
            }
            else
            {
                if (this.newData)
                {
                    // New data arrived while the old content is still showing, so fade out first
                    // and swap out of sight.
                    if (this.Opacity > 0)
                    {
                        this.Opacity -= elapsedTime / DialogMultiChoiceControl.blendDuration;
                    }
                    else
                    {
                        // Opacity has reached zero, so all content is rebuilt in this one frame;
                        // the next update takes the fade-in branch below.
                        this.UpdatePortrait();
                        this.UpdateChoicesTexts();
                        this.UpdateSelectedIndexIndicator();

                        this.newData = false;
                    }
                }
                else
                {
                    // Steady state with current data: fade in at the same rate used for fading
                    // out.
                    this.Opacity += elapsedTime / DialogMultiChoiceControl.blendDuration;
                }
            }
        }

        /// <summary>
        /// Gets value indicating whether the control is enabled or not.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
        }

        /// <summary>
        /// Gets or sets the index of the option that has currently been selected. 
        /// Setting a new selection index will automatically update the control.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
            
            set
            {
                // Out-of-range values are clamped rather than rejected: with three choices, -2
                // becomes 0 and 7 becomes 2.
                if (value < 0)
                {
                    value = 0;
                }

                // Reads the stored list, so this setter works only between Show and Hide; with an
                // empty list the clamp ends at -1.
                if (value > this.dialogChoices.Count - 1)
                {
                    value = this.dialogChoices.Count - 1;
                }

                this.selectedIndex = value;

                // Unlike new choices, a selection change moves the indicator immediately, without
                // a fade.
                this.UpdateSelectedIndexIndicator();
            }
        }

        /// <summary>
        /// Gets the control's size.
        /// </summary>
        public override Size Size
        {
            get
            {
                // The panel reports the size of its background image, whatever the children's
                // positions.
                return this.background.Image.Value.Size;
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // Starts fully transparent, so nothing shows until Show is called and updates fade it
            // in.
            this.Opacity = 0;

            // Add the background.
            this.background = new GraphicalPictureBox(this.sceneManager);
            this.background.Image = this.contentProvider.GetImage("In-Game/Dialog/Multichoice Screen");
            this.background.ZOrder.RelativeValue = 0;
            this.Children.Add(this.background);

            // Add the portrait.
            this.portrait = new GraphicalPictureBox(this.sceneManager);
            this.portrait.Location = new Vector2(27, 132);
            this.portrait.Anchor = AnchorStyles.None;
            this.portrait.ZOrder.RelativeValue = 1;
            this.Children.Add(this.portrait);

            // Add the guide text box.
            this.guideTextBox = new GraphicalTextBox(this.sceneManager);
            this.guideTextBox.ZOrder.RelativeValue = 2;
            this.guideTextBox.Font = this.contentProvider.GetFont("SmallFont");
            this.guideTextBox.Format.LineAlignment = TextAlignment.Near;
            this.guideTextBox.Format.VerticalAlignment = TextAlignment.Near;
            this.guideTextBox.Format.ShadowColor = new Color(0, 0, 0, 128);
            this.guideTextBox.Color = Color.White;
            // Centers the 400-wide guide box horizontally on the background, just below the choice
            // area, which ends at y = 47 + 273 = 320.
            this.guideTextBox.Location = new Vector2((this.background.Image.Value.Size.Width - 400) / 2, 330);
            this.guideTextBox.Anchor = AnchorStyles.None;
            this.guideTextBox.TextAreaSize = new Size(400, 50);
            this.guideTextBox.Text = this.contentProvider.GetGuideText("ChangeDialogChoice");
            this.Children.Add(this.guideTextBox);

            // Add the choice text boxes.
            for (int i = 0; i < DialogMultiChoiceControl.MaxNumberOfChoices; i++)
            {
                this.choiceTextBoxes[i] = new GraphicalTextBox(this.sceneManager);
                this.choiceTextBoxes[i].Font = this.contentProvider.GetFont("SmallFont");
                this.choiceTextBoxes[i].Format.LineAlignment = TextAlignment.Far;
                this.choiceTextBoxes[i].Format.VerticalAlignment = TextAlignment.Near;
                this.choiceTextBoxes[i].Format.ShadowColor = new Color(0, 0, 0, 0);
                this.choiceTextBoxes[i].Color = Color.White;
                this.choiceTextBoxes[i].Anchor = AnchorStyles.None;
                // Row i begins at x = 223 + 20 = 243 and y = 67 + 46.6 * i; for example the third
                // row (i = 2) starts at y = 160.2.
                this.choiceTextBoxes[i].Location = new Vector2(this.textArea.Left + this.margin.X, this.textArea.Top + this.margin.Y + ((this.textArea.Height - (this.margin.Y * 2)) / DialogMultiChoiceControl.MaxNumberOfChoices * i));
                // Each box is 550 wide and 46 tall, the row height truncated to an integer.
                this.choiceTextBoxes[i].TextAreaSize = new Size((int)(this.textArea.Width - (this.margin.X * 2)), (int)((this.textArea.Height - (this.margin.Y * 2)) / DialogMultiChoiceControl.MaxNumberOfChoices));
                this.choiceTextBoxes[i].ZOrder.RelativeValue = 2;
                this.Children.Add(this.choiceTextBoxes[i]);
            }

            // Add the selected index text box.
            this.selectedIndexTextBox = new GraphicalTextBox(this.sceneManager);
            this.selectedIndexTextBox.Font = this.contentProvider.GetFont("SmallFont");
            this.selectedIndexTextBox.Anchor = AnchorStyles.None;
            this.selectedIndexTextBox.Format.LineAlignment = TextAlignment.Center;
            this.selectedIndexTextBox.Format.VerticalAlignment = TextAlignment.Near;
            // The indicator's text is fixed to the interaction input prompt; only its position
            // follows the selection.
            this.selectedIndexTextBox.Text = this.contentProvider.GetUsageText(string.Empty, GameInputActions.Interaction);
            this.selectedIndexTextBox.ZOrder.RelativeValue = 2;
            this.Children.Add(this.selectedIndexTextBox);
        }

        /// <summary>
        /// Updates the portrait.
        /// </summary>
        private void UpdatePortrait()
        {
            // With no speaker or no portrait the picture box is cleared instead of keeping the
            // previous character's face.
            if (this.speakingCharacter == null || this.speakingCharacter.CharacterProperties.PortraitImage == null)
            {
                this.portrait.Image = null;
                return;
            }

            this.portrait.Image = new NonLocalizedImage(new SimpleImage(this.sceneManager.RenderServices, this.speakingCharacter.CharacterProperties.PortraitImage));
            // Scales to a 104-unit width whatever the source size: a 208-pixel-wide portrait gets
            // scale 0.5, applied to both axes so the aspect ratio is kept.
            this.portrait.Scale = new Vector2(104f / this.portrait.Image.Value.Size.Width);
        }

        /// <summary>
        /// Updates the choices texts.
        /// </summary>
        private void UpdateChoicesTexts()
        {
            for (int i = 0; i < DialogMultiChoiceControl.MaxNumberOfChoices; i++)
            {
                // Slots past the list's end are blanked; a list longer than MaxNumberOfChoices
                // shows only its first five entries.
                this.choiceTextBoxes[i].Text = i < this.dialogChoices.Count ? this.dialogChoices[i].Text : null;
            }
        }

        /// <summary>
        /// Updates the selected index.
        /// </summary>
        private void UpdateSelectedIndexIndicator()
        {
            // Rows here are 253 / 5 = 50.6 apart, so index 2 puts the indicator at x = 135, y = 67
            // + 101.2 = 168.2.
            this.selectedIndexTextBox.Location = new Vector2(this.selectedIndexTextArea.Left, this.selectedIndexTextArea.Top + ((this.selectedIndexTextArea.Height / DialogMultiChoiceControl.MaxNumberOfChoices) * this.selectedIndex));
            // Each indicator cell is 83 wide and 50 tall after truncation.
            this.selectedIndexTextBox.TextAreaSize = new Size((int)this.selectedIndexTextArea.Width, (int)(this.selectedIndexTextArea.Height / DialogMultiChoiceControl.MaxNumberOfChoices));
        }
    }
}
