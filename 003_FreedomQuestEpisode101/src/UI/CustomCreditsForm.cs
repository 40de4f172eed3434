/*
 * Extends the credits form with a fixed sequence of localized title and name keys, plus one extra
 * text box that fades in while the base form reports its last title. The constructor calls
 * Initialize after the base constructor. Initialize adds the entries in display order, then builds
 * the text box and adds it to Controls.
 */
using SyroZo.UI.Forms;
using FreedomQuest.Common.UI.MainMenu;
using FreedomQuest.Common.Services;
using SyroZo.UI;
using SyroZo.GraphicalUI;
using Microsoft.Xna.Framework;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework.Graphics;



   

namespace FreedomQuest.Episode101.UI
{
    class CustomCreditsForm : CreditsForm
    {
        private GraphicalTextBox siteAddress;

        public CustomCreditsForm(GameServices gameServices)
            : base(gameServices)
        {
            Initialize();
        }


        protected override void OnUpdateForm(float elapsedTime)
        {
            // The base update runs first; the text box opacity then grows by elapsed time while
            // the last title shows and snaps back to 0 otherwise.
            base.OnUpdateForm(elapsedTime);

            if (IsShowingLastTitle)
                siteAddress.Opacity += elapsedTime;
            else
                siteAddress.Opacity = 0;
        }



        #region Initialize
        private void Initialize()
        {
            AddTitleAndName("ProjectManagementTitle", "ProjectManagementName");
            AddTitleAndName("ProgrammingTitle", "ProgrammingName");
            AddTitleAndName("ConceptArtTitle", "ConceptArtName");
            AddTitleAndName("AnimationTitle", "AnimationName");
            AddTitleAndName("3DArtistTitle", "3DArtistName");
            AddTitleAndName("ModellingAndCharacterRiggingTitle", "ModellingAndCharacterRiggingName");
            AddTitleAndName("WritingTitle", "WritingName");
            AddTitleAndName("VoiceSFXTitle", "VoiceSFXName");
            // This call passes two name keys, so one title is listed with both names.
            AddTitleAndName("MusicTitle", "MusicName1", "MusicName2");
            AddTitleAndName("FinancesTitle", "FinancesName");
            AddTitleAndName("LocalizationTitle", "LocalizationName1");
            AddTitleAndName("", "");
            AddTitleAndName("DesignTitle", "DesignName");





            // The text comes from the "SiteAddress" content key, and the font comes from
            // "SmallFont".
            siteAddress = new GraphicalTextBox(GameServices.GraphicsServices.SceneManager);
            siteAddress.Font = GameServices.UIServices.ContentProvider.GetFont("SmallFont");
            siteAddress.Text = GameServices.UIServices.ContentProvider.GetText("SiteAddress");
            siteAddress.Anchor = AnchorStyles.None;
            siteAddress.Location = new Vector2(0, 380);
            siteAddress.Color = Color.White;
            siteAddress.Format.LineAlignment = TextAlignment.Center;
            siteAddress.Format.ShadowColor = new Color(0, 0, 0, 128); 
            siteAddress.IsVisible = true;
            // The text area spans the full width of the form's OriginalResolution and is 100 high.
            siteAddress.TextAreaSize = new Size(OriginalResolution.Width, 100);
            siteAddress.ZOrder.RelativeValue = 1;
            // The box starts hidden, and OnUpdateForm raises its opacity.
            siteAddress.Opacity = 0;
            
            Controls.Add(siteAddress);

        }
        #endregion
    }
}
