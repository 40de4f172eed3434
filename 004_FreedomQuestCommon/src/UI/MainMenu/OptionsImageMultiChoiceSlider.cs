/*
 * A left/right options slider that steps through a fixed set of keyed, localized images and shows
 * the selected one centred in a child picture box. The constructor copies the dictionary's keys
 * into a list once. SelectedKey reads or sets the selection by key, while left and right presses
 * move an index clamped to that list. The picture box is created in Initialize and refreshed on
 * every OnUpdate, so a change in selection appears on the next update rather than at once.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using SyroZo.UI.Localization;
using SyroZo.UI.Forms;

using FreedomQuest.Common.Services;
using SyroZo.GraphicalUI;
using SyroZo.SceneManagement;

namespace FreedomQuest.Common.UI.MainMenu
{
    class OptionsImageMultiChoiceSlider : OptionsSlider
    {
        #region Fields
        private GameServices gameServices;
        private Dictionary<string, ILocalizedContent<SyroZo.UI.IImage>> choices;
        private List<string> keys;
        private int selectedIndex;
        //
        GraphicalPictureBox pictureBox;
        #endregion
        //
        #region .ctor
        /// <param name="choices">Keys are for internal usage. Values are for visual representation.</param>
        public OptionsImageMultiChoiceSlider(GameServices gameServices, Dictionary<string, ILocalizedContent<SyroZo.UI.IImage>> choices)
            : base(gameServices)
        {
            #region Assert
            if (choices == null) { throw new ArgumentNullException("choices"); }
            // An empty dictionary is rejected because SelectedKey and UpdateTextBox index
            // keys[selectedIndex], which would fail on an empty list.
            if (choices.Keys.Count == 0) { throw new ArgumentException("choices"); }
            #endregion
            //
            this.gameServices = gameServices;
            this.choices = choices;
            // The list is a snapshot taken here, so keys added to the dictionary afterwards are
            // never reachable by stepping or by SelectedKey.
            this.keys = new List<string>(choices.Keys);
            //
            Initialize();
        }
        #endregion
        //
        #region Public Properties
        public string SelectedKey
        {
            get { return keys[selectedIndex]; }
            set
            {
                for (int i = 0; i < keys.Count; i++)
                {
                    // Matching ignores case, so setting "high" selects a stored "High". The first
                    // matching key in list order wins.
                    if (String.Compare(value, keys[i], true /* ignore case*/) == 0)
                    {
                        this.selectedIndex = i;
                        return;
                    }
                }
                throw new ArgumentException("The key is not in the collection: " + value);
            }
        }
        #endregion
        //
        #region Private Properties
        private int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // Clamps rather than wraps. With three keys, stepping left from 0 stays at 0 and
                // stepping right from 2 stays at 2.
                if (value < 0) { value = 0; }
                if (value > keys.Count - 1) { value = keys.Count - 1; }
                selectedIndex = value;
            }
        }

        protected override bool CanGoLeft
        {
            get { return selectedIndex > 0; }
        }

        protected override bool CanGoRight
        {
            get { return selectedIndex < keys.Count - 1; }
        }
        #endregion
        //
        #region Public Methods
        public override void LeftPressed()
        {
            base.LeftPressed();
            SelectedIndex--;
        }

        public override void RightPressed()
        {
            base.RightPressed();
            SelectedIndex++;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
            //
            UpdateTextBox();
        }
        #endregion
        //
        #region Private Methods
        private void UpdateTextBox()
        {
            this.pictureBox.Image = choices[keys[selectedIndex]];
            // Centres the image in the slider. For a slider 200 wide and an image 120 wide, X is
            // (200 - 120) / 2 = 40, and Y is worked out the same way from the heights.
            this.pictureBox.Location = new Vector2((Size.Width - this.pictureBox.Image.Value.Size.Width)/2, (Size.Height - this.pictureBox.Image.Value.Size.Height)/2);
        }

        private void Initialize()
        {
            SceneManager sceneManager = gameServices.GraphicsServices.SceneManager;
            ILocalizationProvider localizationProvider = gameServices.UIServices.ContentProvider;
            //
            pictureBox = new GraphicalPictureBox(sceneManager);
            pictureBox.ZOrder.RelativeValue = 3;
            //
            this.Children.Add(pictureBox);
        }
        #endregion
    }
}
