/*
 * Plays a credits sequence of seven title and name pairs, one pair at a time, and reports when all
 * of them have been shown. Initialize creates the text boxes in matching order in two lists.
 * OnUpdate walks them by index after a two-second start delay, giving each pair a five-second
 * slot: one second of fade-in, two at full, one of fade-out and one blank. IsFinished turns true
 * on the first update after the last slot ends, about 37 seconds in.
 */
using System;
using System.Collections.Generic;
using FreedomQuest.Common.Services;
using Microsoft.Xna.Framework;
using SyroZo.GraphicalUI;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.Utilities.Core;

namespace FreedomQuest.Episode101.UI
{
    class InGameCreditsForm : Form
    {
        #region Constants
        private const float initialDelay = 2.0f;
        private const float timeForEachName = 4.0f;
        private const float timeBetweenNames = 1.0f;
        private const float blendDuration = 1.0f;
        #endregion

        #region Fields
        private GameServices gameServices;
        private List<GraphicalTextBox> titleTextBoxes = new List<GraphicalTextBox>();
        private List<GraphicalTextBox> nameTextBoxes = new List<GraphicalTextBox>();
        private bool isFinished;
        private float time;
        private float currentNameTime;
        /// <summary>
        /// Index into both lists; the lists grow in lockstep, so the same index gives a title and
        /// its name.
        /// </summary>
        private int currentIndex;
        #endregion
        #region Constructors
        public InGameCreditsForm(GameServices gameServices)
        {
            this.gameServices = gameServices;
            Initialize();
        }
        #endregion
        #region Properties
        public bool IsFinished
        {
            get { return isFinished; }
        }
        #endregion
        #region Methods
        protected override void OnUpdate(float elapsedTime)
        {
            if(currentIndex >= titleTextBoxes.Count)
            {
                isFinished = true;
                return;
            }
            time += elapsedTime;
            // time keeps growing after the delay but is used only for this gate.
            if (time < initialDelay) return;
            currentNameTime += elapsedTime;
            if (currentNameTime < timeForEachName + timeBetweenNames)
            {
                float opacity = 0.0f;
                // Opacity by time in the slot: 0.5 s gives 0.5, 2 s gives 1, 3.5 s gives 0.5, and
                // past 4 s it is 0.
                if (currentNameTime > timeForEachName)
                {
                    opacity = 0.0f;
                }
                else if (currentNameTime < blendDuration)
                {
                    opacity = (currentNameTime / blendDuration);
                }
                else if (currentNameTime < timeForEachName - blendDuration)
                {
                    opacity = 1.0f;
                }
                else if(currentIndex != titleTextBoxes.Count - 1)
                {
                    opacity = ((timeForEachName - currentNameTime) / blendDuration);
                }
                // Both boxes peak at 75 percent opacity; e.g. 0.5 becomes 0.375.
                titleTextBoxes[currentIndex].Opacity = 0.75f * opacity;
                nameTextBoxes[currentIndex].Opacity = 0.75f * opacity;
            }
            else
            {
                currentIndex++;
                // Resetting to 0 drops any time beyond the five-second slot.
                currentNameTime = 0;
            }
        }
        private void Initialize()
        {
            Opacity = 1.0f;
            // The layout positions below are given in this 1280x720 reference resolution.
            OriginalResolution = new Size(1280, 720);
            ZOrder.RelativeValue = 2;
            AddTitleAndName("ProjectManagementTitle", "ProjectManagementName");
            AddTitleAndName("ProgrammingTitle", "ProgrammingName");
            AddTitleAndName("ConceptArtTitle", "ConceptArtName");
            AddTitleAndName("AnimationTitle", "AnimationName");
            AddTitleAndName("3DArtistTitle", "3DArtistName");
            AddTitleAndName("ModellingAndCharacterRiggingTitle", "ModellingAndCharacterRiggingName");
            AddTitleAndName("DesignTitle", "DesignName");
        }
        /// <summary>
        /// Places the title in the small font at y 406 and the name in the big font 25 pixels
        /// lower, with both starting at opacity 0 and their text looked up by key. The name gets
        /// the higher relative Z order.
        /// </summary>
        private void AddTitleAndName(string titleTextName, string nameTextName)
        {
            GraphicalTextBox textBoxTitle = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            textBoxTitle.Anchor = AnchorStyles.Top;
            textBoxTitle.Color = Microsoft.Xna.Framework.Graphics.Color.Black;
            textBoxTitle.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            textBoxTitle.Format.LineAlignment = TextAlignment.Near;
            textBoxTitle.Format.VerticalAlignment = TextAlignment.Near;
            textBoxTitle.Format.ShadowColor = Microsoft.Xna.Framework.Graphics.Color.TransparentBlack;
            textBoxTitle.IsVisible = true;
            textBoxTitle.Location = new Microsoft.Xna.Framework.Vector2(200, 406);
            textBoxTitle.TextAreaSize = new Size(1000, 50);
            textBoxTitle.Opacity = 0.0f;
            textBoxTitle.Text = gameServices.UIServices.ContentProvider.GetText(titleTextName);
            textBoxTitle.ZOrder.RelativeValue = 1;
            Controls.Add(textBoxTitle);
            titleTextBoxes.Add(textBoxTitle);

            GraphicalTextBox textBoxName = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            textBoxName.Anchor = AnchorStyles.Top;
            textBoxName.Color = Microsoft.Xna.Framework.Graphics.Color.Black;
            textBoxName.Font = gameServices.UIServices.ContentProvider.GetFont("BigFont");
            textBoxName.Format.LineAlignment = TextAlignment.Near;
            textBoxName.Format.VerticalAlignment = TextAlignment.Near;
            textBoxName.Format.ShadowColor = Microsoft.Xna.Framework.Graphics.Color.TransparentBlack;
            textBoxName.IsVisible = true;
            textBoxName.Location = new Microsoft.Xna.Framework.Vector2(200, 431);
            textBoxName.TextAreaSize = new Size(1000, 100);
            textBoxName.Opacity = 0.0f;
            textBoxName.Text = gameServices.UIServices.ContentProvider.GetText(nameTextName);
            textBoxName.ZOrder.RelativeValue = 2;
            Controls.Add(textBoxName);
            nameTextBoxes.Add(textBoxName);
        }
        #endregion
    }
}
