/*
 * Shows one picture and title per chapter save in a row, and lets the player pick a chapter with
 * the left, right, confirm and back keys. The form fades in while enabled and out otherwise, and
 * does nothing else while invisible. Each visible update first re-dims chapters that have no save
 * file, reads input once opacity is above one half, then moves and pulses the selection mark and
 * its guide text. Confirming raises AChapterSelected and disables the form. A handler reads
 * SelectedChapter, which indexes the chapter saves by the current selection.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.GraphicalUI;
using SyroZo.UI;
using SyroZo.UI.Forms;

using SyroZo.Utilities.Core;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.Control;


namespace FreedomQuest.Common.UI.MainMenu
{
    internal class ChapterSelectionForm : Form
    {
        GameServices gameServices;
        #region Fields

        /// <summary>
        /// Sets the fade direction. CheckForInput clears this field directly, bypassing the Enabled
        /// setter, so a later enable still resets the selection to 0.
        /// </summary>
        bool enabled;
        /// <summary>
        /// Opacity of the selection mark and guide text, bounced between 0.5 and 1.
        /// </summary>
        float opacityFactor = 1.0f;
        /// <summary>
        /// Sign of the pulse; it starts at 1 and moves downward first.
        /// </summary>
        float opacityDirection = -1.0f;
        #endregion

        #region Event Handlers

        public event EventHandler AChapterSelected;

        private void RaiseAChapterSelected()
        {
            if (AChapterSelected != null)
                AChapterSelected(this, EventArgs.Empty);
        }
        #endregion

        #region Properties

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // Enabling resets the selection to the first chapter; setting the same value again
                // leaves the selection untouched.
                if (enabled == value)
                    return;
                enabled = value;
                if (enabled)
                    currentSeletedIndex = 0;
            }
        }
        public ChapterSaveFile SelectedChapter
        {
            // Needs at least one chapter save; the index stays within [0,
            // maxSelectableChapterIndex] through CheckForInput.
            get { return gameServices.SaveAndLoadServices.ChapterSaves[currentSeletedIndex]; }
        }
        #endregion

        #region Contructor
        public ChapterSelectionForm(GameServices gameServices)
        {
            this.gameServices = gameServices;
            Initialize();
        }
        #endregion

        #region Update
        protected override void OnUpdate(float elapsedTime)
        {
            // Opacity moves one unit per second toward shown or hidden, and visibility follows it,
            // so the form disappears once opacity is no longer above zero.
            if (enabled)
                Opacity += elapsedTime;
            else
                Opacity -= elapsedTime;
            IsVisible = Opacity > 0;
            if (!IsVisible)
                return;
            UpdateChapterImages();

            // Input is read only once opacity passes 0.5, about half a second after enabling from
            // zero.
            if (enabled && Opacity > 0.5f)
                CheckForInput();
            UpdateSelectionMark(elapsedTime);
            UpdateSelectedButtonGuideTextBox();
            base.OnUpdate(elapsedTime);
        }

        void UpdateChapterImages()
        {
            // A chapter without a save file is dimmed to half opacity. maxSelectableChapterIndex
            // ends as the highest index that has a save, even if earlier chapters lack one, and
            // keeps its previous value if no chapter has one.
            for (int i = 0; i < chapterImages.Count; i++)
            {
                if (gameServices.SaveAndLoadServices.ChapterSaves[i].SaveFile == null)
                {
                    chapterImages[i].Opacity = 0.5f;
                    chapterTitles[i].Opacity = 0.5f;
                }
                else
                {
                    chapterImages[i].Opacity = 1.0f;
                    chapterTitles[i].Opacity = 1.0f;
                    maxSelectableChapterIndex = i;
                }
            }
        }

        void CheckForInput()
        {
            // At most one action runs per update, checked in the order left, right, confirm, back.
            if (gameServices.InputServices.IsKeyPressed(GameActionKey.UnitLeft))
            {
                currentSeletedIndex--;
                // Left stops at the first chapter and right at the highest chapter with a save, so
                // the cursor can rest on a dimmed chapter that lies before that limit.
                if (currentSeletedIndex < 0)
                    currentSeletedIndex = 0;
                PlayButtonSound(currentSeletedIndex);
            }
            else if (gameServices.InputServices.IsKeyPressed(GameActionKey.UnitRight))
            {
                currentSeletedIndex++;
                if (currentSeletedIndex >= maxSelectableChapterIndex)
                    currentSeletedIndex = maxSelectableChapterIndex;
                PlayButtonSound(currentSeletedIndex);
            }
            else if (gameServices.InputServices.IsKeyPressed(GameActionKey.Interaction))
            {
                PlayButtonSound(currentSeletedIndex);
                // The event is raised before enabled is cleared, so handlers see the form still
                // enabled and the current selection.
                RaiseAChapterSelected();
                enabled = false;
            }
            else if (gameServices.InputServices.IsKeyPressed(GameActionKey.Back))
                enabled = false;
        }

        void UpdateSelectionMark(float elapsedTime)
        {
            // The mark jumps to the selected picture at once; only its opacity is animated.
            chapterSelectionImage.Location = GetChapterPictureLocation(currentSeletedIndex);
            // Triangle wave: the value falls at one unit per second from 1 to 0.5, then rises
            // back, so a full cycle takes one second. Example: 0.8 going down with a 0.4 s frame
            // gives 0.4, which is clamped to 0.5, and the direction flips upward.
            opacityFactor += elapsedTime * opacityDirection;
            if (opacityFactor > 1)
            {
                opacityFactor = 1;
                opacityDirection = -opacityDirection;
            }
            if (opacityFactor < 0.5f)
            {
                opacityFactor = 0.5f;
                opacityDirection = -opacityDirection;
            }
            chapterSelectionImage.Opacity = opacityFactor;
            selectedButtonGuideTextBox.Opacity = opacityFactor;
        }

        private void PlayButtonSound(int buttonIndex)
        {
            // Cue names use the one-based index, so index 2 plays "UI - Menu 3". The cue plays
            // even when the index was already at its limit.
            gameServices.AudioServices.AudioManager.PlayCue("UI - Menu " + (buttonIndex + 1));
        }
        #endregion


        #region Initialize

        List<GraphicalPictureBox> chapterImages = new List<GraphicalPictureBox>();
        List<GraphicalTextBox> chapterTitles = new List<GraphicalTextBox>();
        /// <summary>
        /// Each chapter picture is laid out as 256×144, with a 150-unit margin on both sides of the
        /// 1280-wide layout.
        /// </summary>
        Size chapterImageSize = new Size(256, 144);
        float horizontalMargin = 150;
        GraphicalPictureBox chapterSelectionImage;
        GraphicalTextBox selectedButtonGuideTextBox;
        void Initialize()
        {
            OriginalResolution = new Size(1280, 720);
            IsVisible = false;
            Opacity = 0;
            GraphicalTextBox usageLeftRight = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            usageLeftRight.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            usageLeftRight.Text = gameServices.UIServices.ContentProvider.GetGuideText("InventoryBack");
            usageLeftRight.Anchor = AnchorStyles.Bottom;
            usageLeftRight.ZOrder.RelativeValue = 1;
            usageLeftRight.Location = new Vector2(100, 600);
            usageLeftRight.TextAreaSize = new Size(300, 50);
            usageLeftRight.Format.LineAlignment = TextAlignment.Far;
            usageLeftRight.Format.VerticalAlignment = TextAlignment.Near;
            usageLeftRight.Format.ShadowColor = new Color(0, 0, 0, 128);
            usageLeftRight.Color = Color.White;
            Controls.Add(usageLeftRight);

            GraphicalTextBox usageBack = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            usageBack.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            usageBack.Text = gameServices.UIServices.ContentProvider.GetGuideText("ChapterSelection");
            usageBack.Anchor = AnchorStyles.Bottom;
            usageBack.ZOrder.RelativeValue = 1;
            usageBack.Location = new Vector2(880, 600);
            usageBack.TextAreaSize = new Size(300, 50);
            usageBack.Format.LineAlignment = TextAlignment.Center;
            usageBack.Format.VerticalAlignment = TextAlignment.Near;
            usageBack.Format.ShadowColor = new Color(0, 0, 0, 128);
            usageBack.Color = Color.White;
            Controls.Add(usageBack);

            // Spreads the width left after both margins and all pictures evenly over the Count − 1
            // gaps. Example: 3 chapters give (1280 − 300 − 768) / 2 = 106, so pictures start at x
            // = 150, 512 and 874, and the last ends at 1130 = 1280 − 150.
            float outDistance = OriginalResolution.Width - horizontalMargin * 2;
            outDistance -= gameServices.SaveAndLoadServices.ChapterSaves.Count * chapterImageSize.Width;
            outDistance /= (gameServices.SaveAndLoadServices.ChapterSaves.Count - 1);
            int chapterIndex = 0;
            foreach (var chapterSave in gameServices.SaveAndLoadServices.ChapterSaves)
            {
                GraphicalPictureBox newBox = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
                newBox.Image = chapterSave.ChapterImage;
                newBox.Location = new Vector2(horizontalMargin + (chapterIndex) * (outDistance + chapterImageSize.Width), 305);
                newBox.ZOrder.RelativeValue = 3;
                Controls.Add(newBox);
                chapterImages.Add(newBox);

                var newTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
                newTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
                newTextBox.Text = chapterSave.ChapterTitle;
                // Titles start 22 units left of their picture at y = 450, just below the picture,
                // which spans y 305 to 449.
                newTextBox.Location = new Vector2(horizontalMargin - 22 + (chapterIndex) * (outDistance + chapterImageSize.Width), 450);
                newTextBox.TextAreaSize = new Size(300, 50);
                newTextBox.ZOrder.RelativeValue = 3;
                newTextBox.Format.LineAlignment = TextAlignment.Near;
                newTextBox.Format.VerticalAlignment = TextAlignment.Near;
                newTextBox.Format.ShadowColor = new Color(0, 0, 0, 128);
                newTextBox.Color = Color.White;
                Controls.Add(newTextBox);
                chapterTitles.Add(newTextBox);

                chapterIndex++;
            }

            chapterSelectionImage = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            chapterSelectionImage.Image = gameServices.UIServices.ContentProvider.GetImage("Main Menu/ChapterSelection");
            // The mark starts on the first picture; UpdateSelectionMark moves it on every visible
            // update.
            chapterSelectionImage.Location = GetChapterPictureLocation(0);
            chapterSelectionImage.ZOrder.RelativeValue = 4;
            Controls.Add(chapterSelectionImage);

            selectedButtonGuideTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            selectedButtonGuideTextBox.Color = Color.White;
            selectedButtonGuideTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            selectedButtonGuideTextBox.Text = gameServices.UIServices.ContentProvider.GetUsageText("", GameInputActions.Interaction);
            selectedButtonGuideTextBox.Format.LineAlignment = TextAlignment.Center;
            selectedButtonGuideTextBox.Format.VerticalAlignment = TextAlignment.Near;
            selectedButtonGuideTextBox.Format.ShadowColor = new Color(0, 0, 0, 0);
            selectedButtonGuideTextBox.TextAreaSize = new Size(200, 50);
            selectedButtonGuideTextBox.ZOrder.RelativeValue = 1;
            Controls.Add(selectedButtonGuideTextBox);
            // Called here so the guide text has a position before the first update; chapterTitles
            // must have at least one entry.
            UpdateSelectedButtonGuideTextBox();
        }

        /// <summary>
        /// Highest chapter index with a save file, refreshed by UpdateChapterImages on every
        /// visible update.
        /// </summary>
        int maxSelectableChapterIndex;
        int currentSeletedIndex;
        void UpdateSelectedButtonGuideTextBox()
        {
            // Places the guide text 205 units left of the selected title and centres it vertically
            // on the title. Example: with its 50-high area and a title 20 high, it sits 15 units
            // above the title's top.
            var selectedBox = chapterTitles[currentSeletedIndex];
            selectedButtonGuideTextBox.Location = selectedBox.Location -
                new Vector2(205, (selectedButtonGuideTextBox.TextAreaSize.Height - selectedBox.Size.Height) / 2);
        }

        /// <summary>
        /// Repeats the spacing formula from Initialize, so the mark lines up with the pictures only
        /// while the two formulas stay identical.
        /// </summary>
        Vector2 GetChapterPictureLocation(int index)
        {
            float outDistance = OriginalResolution.Width - horizontalMargin * 2;
            outDistance -= gameServices.SaveAndLoadServices.ChapterSaves.Count * chapterImageSize.Width;
            outDistance /= (gameServices.SaveAndLoadServices.ChapterSaves.Count - 1);
            return new Vector2(horizontalMargin + (index) * (outDistance + chapterImageSize.Width), 305);
        }
        #endregion
    }
}
