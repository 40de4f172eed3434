namespace FreedomQuest.Common.UI.Extras
{
    using Control;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SyroZo.GraphicalUI;
    using SyroZo.UI.Forms;
    using SyroZo.Utilities.Core;
    using Services;
    using Unlockables;
    using UI.Localization;

    /// <summary>Presents the extras in the extras menu.</summary>
    internal class ExtrasForm : FadeInFadeOutForm
    {
        /// <summary>The number of unlockable items per row.</summary>
        private const int numberOfItemsInARow = 8;

        /// <summary>The padding between each unlockable item.</summary>
        private const float horizontalPadding = 100;

        /// <summary>The size of each item.</summary>
        private const float itemSize = 100;

        /// <summary>The unlockable examination form to display when an unlockable is examined.</summary>
        private UnlockableExamineForm unlockableExaminationForm;

        /// <summary>The matrix of selectable items.</summary>
        private UnlockableControl[,] selectables = new UnlockableControl[numberOfItemsInARow, 1 + 2];

        /// <summary>The selected item X index.</summary>
        private int selectedIndexX;

        /// <summary>The selected item Y index.</summary>
        private int selectedIndexY;

        /// <summary>The previous item X index, that we played a sound for last.</summary>
        private int previousX;

        /// <summary>The previous item Y index, that we played a sound for last.</summary>
        private int previousY;

        /// <summary>Initializes a new instance of the ExtrasForm class.</summary>
        /// <param name="gameServices">The game services to use in the game.</param>
        public ExtrasForm(GameServices gameServices)
            : base(gameServices)
        {
            this.Initialize();
        }

        /// <summary>Update the form. Use this method to change the data being presented.</summary>
        /// <param name="elapsedTime">Seconds elapsed in game time since last frame.</param>
        protected override void OnUpdateForm(float elapsedTime)
        {
        }

        /// <summary>Check for user input and do event triggering.</summary>
        protected override void OnCheckForInput()
        {
            // Do not update if the examination form is visible
            if (this.unlockableExaminationForm.IsVisible)
            {
                return;
            }

            // Update the selection index
            this.UpdateSelectedUnlockable();

            // Check if we are to examine the unlocked item
            if (this.GameServices.InputServices.IsKeyPressed(GameActionKey.Interaction))
            {
                // Using Interaction opens the examination form for the selection and puts it one z
                // order above this form.
                UnlockableControl control = this.selectables[this.selectedIndexX, this.selectedIndexY];
                this.unlockableExaminationForm.Unlockable = control.Unlockable;
                this.unlockableExaminationForm.ZOrder.RelativeValue = this.ZOrder.RelativeValue + 1;
                this.unlockableExaminationForm.Enabled = true;
            }

            // We only support the 'back' given command
            if (this.GameServices.InputServices.IsKeyPressed(GameActionKey.Back))
            {
                this.Enabled = false;
                // The unlockables are saved each time the menu is closed with back.
                this.GameServices.UnlockablesManager.Save();
            }
        }
        #region Help Methods

        /// <summary>Initialize the form.</summary>
        private void Initialize()
        {
            // Use proper background
            this.BackgroundImage = this.GameServices.UIServices.ContentProvider.GetImage("Main Menu/Background");

            // Use the content provider
            Localization.LocalizedContentProvider provider = this.GameServices.UIServices.ContentProvider;

            // Create the description of the awards lsit
            var awardsListDescription = new GraphicalTextBox(this.GameServices.GraphicsServices.SceneManager);
            awardsListDescription.Font = provider.GetFont("SmallFont");
            awardsListDescription.Text = provider.GetText("UI_Extras_AwardsTitle");
            awardsListDescription.Location = new Vector2(0f, 50f);
            awardsListDescription.Anchor = AnchorStyles.None;
            awardsListDescription.TextAreaSize = new SyroZo.Utilities.Core.Size(1280, 50);
            awardsListDescription.Format.LineAlignment = SyroZo.UI.TextAlignment.Near;
            awardsListDescription.Format.VerticalAlignment = SyroZo.UI.TextAlignment.Near;
            awardsListDescription.Color = Color.White;
            awardsListDescription.ZOrder.RelativeValue = 1;
            this.Controls.Add(awardsListDescription);

            // Create awards
            float swapDistance = 40f;
            for (int i = 0; i < numberOfItemsInARow; i++)
            {
                Vector2 location;
                // Items are 140 units apart, item size plus spacing; with the first at x 150 the
                // eighth sits at x 1130.
                location.X = 150 + (swapDistance + itemSize) * i;
                location.Y = 160;
                // This reads the first eight awards, so the manager must hold at least eight, and
                // any awards beyond eight are not shown.
                Award award = this.GameServices.UnlockablesManager.Awards[i];
                AwardControl control = new AwardControl(this.GameServices, award);

                control.Location = location;
                control.ZOrder.RelativeValue = 1;
                this.Controls.Add(control);
                this.selectables[i, 0] = control;
            }

            // Create the description of the artworks list
            var artworksListDescription = new GraphicalTextBox(this.GameServices.GraphicsServices.SceneManager);
            artworksListDescription.Font = provider.GetFont("SmallFont");
            artworksListDescription.Text = provider.GetText("UI_Extras_ArtworksTitle");
            artworksListDescription.Location = new Vector2(0f, 260f);
            artworksListDescription.Anchor = AnchorStyles.None;
            artworksListDescription.TextAreaSize = new SyroZo.Utilities.Core.Size(1280, 50);
            artworksListDescription.Format.LineAlignment = SyroZo.UI.TextAlignment.Near;
            artworksListDescription.Format.VerticalAlignment = SyroZo.UI.TextAlignment.Near;
            artworksListDescription.Color = Color.White;
            artworksListDescription.ZOrder.RelativeValue = 1;
            this.Controls.Add(artworksListDescription);

            // Create artworks
            int index = 0;
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < numberOfItemsInARow; j++)
                {
                    Vector2 location;
                    location.X = 150 + (swapDistance + itemSize) * j;
                    location.Y = 370 + (swapDistance + itemSize) * i;
                    // Artworks are read row by row, so the manager must hold at least sixteen
                    // artworks.
                    Artwork artwork = this.GameServices.UnlockablesManager.Artworks[index];
                    ArtworkControl control = new ArtworkControl(this.GameServices, artwork);

                    control.Location = location;
                    control.ZOrder.RelativeValue = 1;
                    this.Controls.Add(control);
                    // Artwork rows start at y index 1, after the awards row.
                    this.selectables[j, i + 1] = control;

                    index++;
                }
            }

            // Create the unlockable item examination form
            this.unlockableExaminationForm = new UnlockableExamineForm(this.GameServices);
            // The examination form is added to the screen as a separate form, not as a child
            // control of this menu.
            this.GameServices.UIServices.Screen.Forms.Add(this.unlockableExaminationForm);

            // Create the guide description
            GraphicalTextBox selectionNumboardDescription = new GraphicalTextBox(this.GameServices.GraphicsServices.SceneManager);
            selectionNumboardDescription.Font = this.GameServices.UIServices.ContentProvider.GetFont("SmallFont");
            selectionNumboardDescription.Text = this.GameServices.UIServices.ContentProvider.GetGuideText("ChangeNumPadChoice");
            selectionNumboardDescription.Anchor = AnchorStyles.Bottom;
            selectionNumboardDescription.ZOrder.RelativeValue = 1;
            selectionNumboardDescription.Location = new Vector2(880, 600);
            selectionNumboardDescription.TextAreaSize = new SyroZo.Utilities.Core.Size(300, 50);
            selectionNumboardDescription.Format.LineAlignment = SyroZo.UI.TextAlignment.Center;
            selectionNumboardDescription.Format.VerticalAlignment = SyroZo.UI.TextAlignment.Near;
            selectionNumboardDescription.Format.ShadowColor = new Color(0, 0, 0, 128);
            selectionNumboardDescription.Color = Color.White;
            this.Controls.Add(selectionNumboardDescription);
        }

        /// <summary>Update which unlockable is selected and play the last sound.</summary>
        private void UpdateSelectedUnlockable()
        {
            // Deselect the current unlockable control, we do not want to see deselection or flicker
            this.selectables[this.selectedIndexX, this.selectedIndexY].IsSelected = false;

            // Update position
            if (this.GameServices.InputServices.IsKeyPressed(GameActionKey.UnitRight))
            {
                this.selectedIndexX++;

                // Check if we have to stay at the last control
                if (this.selectedIndexX >= numberOfItemsInARow)
                {
                    this.selectedIndexX = numberOfItemsInARow - 1;
                }
            }

            if (this.GameServices.InputServices.IsKeyPressed(GameActionKey.UnitLeft))
            {
                this.selectedIndexX--;

                // Check if we have to stay at the first control
                if (this.selectedIndexX < 0)
                {
                    this.selectedIndexX = 0;
                }
            }

            if (this.GameServices.InputServices.IsKeyPressed(GameActionKey.UnitDown))
            {
                this.selectedIndexY++;

                // Check if we have to stay at the last control
                if (this.selectedIndexY >= 1 + 2)
                {
                    this.selectedIndexY = 1 + 2 - 1;
                }
            }

            if (this.GameServices.InputServices.IsKeyPressed(GameActionKey.UnitUp))
            {
                this.selectedIndexY--;

                // Check if we have to stay at the first control
                if (this.selectedIndexY < 0)
                {
                    this.selectedIndexY = 0;
                }
            }

            // Select the control
            this.selectables[this.selectedIndexX, this.selectedIndexY].IsSelected = true;

            // Play a sound to tell that the selection changed
            this.PlaySound();
        }

        /// <summary>Play a sound effect if required.</summary>
        private void PlaySound()
        {
            // Do not play if we have not done any actual change in selection
            if (this.selectedIndexX == this.previousX && this.selectedIndexY == this.previousY)
            {
                return;
            }

            // Play the sound based on how many number pad changes we have done
            int hop = this.selectedIndexX + (this.selectedIndexY * 8);
            this.GameServices.AudioServices.AudioManager.PlayCue("UI - Menu " + ((hop % 7) + 1));

            // Mark that we played a sound for the changes done previously
            this.previousX = this.selectedIndexX;
            this.previousY = this.selectedIndexY;
        }
        #endregion
    }
}
