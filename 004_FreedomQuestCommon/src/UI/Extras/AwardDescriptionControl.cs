using FreedomQuest.Common.Services;
using FreedomQuest.Common.Unlockables;
using SyroZo.GraphicalUI;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.UI.Localization;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FreedomQuest.Common.UI.Extras
{
    /// <summary>
    /// This <see cref="Control"/> displays the description of an award
    /// </summary>
    internal class AwardDescriptionControl : CollectionControl
    {
        #region Variables

        GameServices gameServices;

        Award award;
        GraphicalPictureBox background;
        GraphicalTextBox titleTextBox;
        GraphicalTextBox descriptionTextBox;

        ILocalizedContent<string> secretAwardDescription;
        ILocalizedContent<string> secretAwardTitle;

        #endregion

        #region Constructor

        /// <summary>
        /// Creats a <see cref="AwardDescriptionControl"/>
        /// </summary>
        /// <param name="gameServices">The <see cref="GameServices"/> object</param>
        public AwardDescriptionControl(GameServices gameServices)
        {
            this.gameServices = gameServices;

            Initialize();
        }
        #endregion

        #region Propreties

        /// <summary>
        /// Gets or sets the <see cref="Award"/> to display
        /// </summary>
        public Award Award
        {
            get
            {
                return award;
            }
            set
            {
                award = value;
                UpdateUI();
            }
        }

        /// <summary>
        /// Gets the size of the <see cref="AwardDescriptionControl"/>. This property is read-only.
        /// </summary>
        public override Size Size
        {
            get
            {
                // This should not return 0. This should ideally be the size the control in the given screenspace,
                // but since unscaled, this will do as well, BUT ALWAYS make sure valid value is put in the 
                // browser background image asset. 
                return background.Image.Value.Size;
            }
        }

        #endregion

        #region User Interface

        /// <summary>
        /// Initializes <see cref="AwardDescriptionControl"/>
        /// </summary>
        private void Initialize()
        {
            background = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            background.Image = gameServices.UIServices.ContentProvider.GetImage("Extras/DescriptionBackground");
            background.ZOrder.RelativeValue = 0;
            Children.Add(background);

            titleTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            titleTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            titleTextBox.Location = new Vector2(240, 30);
            titleTextBox.TextAreaSize = new Size(291, 42);
            titleTextBox.Format.LineAlignment = TextAlignment.Near;
            titleTextBox.Format.VerticalAlignment = TextAlignment.Near;
            titleTextBox.Format.ShadowColor = new Color?(Color.TransparentBlack);
            titleTextBox.Color = Color.White;
            titleTextBox.ZOrder.RelativeValue = 1;
            Children.Add(titleTextBox);

            descriptionTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            descriptionTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            descriptionTextBox.Location = new Vector2(31, 80);
            descriptionTextBox.TextAreaSize = new Size(711, 60);
            descriptionTextBox.Format.LineAlignment = TextAlignment.Near;
            descriptionTextBox.Format.VerticalAlignment = TextAlignment.Near;
            descriptionTextBox.Format.ShadowColor = new Color?(Color.TransparentBlack);
            descriptionTextBox.Color = Color.White;
            descriptionTextBox.ZOrder.RelativeValue = 2;
            Children.Add(descriptionTextBox);

            // The secret placeholder texts are loaded once and reused for every locked secret
            // award.
            secretAwardDescription = gameServices.UIServices.ContentProvider.GetText("UI_Extras_SecretAward_Description");
            secretAwardTitle = gameServices.UIServices.ContentProvider.GetText("UI_Extras_SecretAward_Title");
        }

        #endregion



        /// <summary>
        /// Updates UI based on internal values
        /// </summary>
        private void UpdateUI()
        {
            // A null award hides only the two text boxes; the background stays visible.
            if (award == null)
            {
                titleTextBox.IsVisible = false;
                descriptionTextBox.IsVisible = false;
            }
            else
            {
                titleTextBox.IsVisible = true;
                descriptionTextBox.IsVisible = true;

                // Only awards that are both secret and still locked are masked. Unlocked secret
                // awards and all non-secret ones show their real title and description.
                if (!award.IsUnlocked && award.IsSecret)
                {
                    titleTextBox.Text = secretAwardTitle;
                    descriptionTextBox.Text = secretAwardDescription;
                }
                else
                {
                    titleTextBox.Text = award.Title;
                    descriptionTextBox.Text = award.Description;
                }

            }
        }
    }
}
