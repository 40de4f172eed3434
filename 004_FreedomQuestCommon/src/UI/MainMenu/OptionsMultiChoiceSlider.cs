/*
 * An options-menu slider steps through a fixed list of localized choices with left and right
 * presses and shows the selected choice as text. It relies on OptionsSlider for the background,
 * the arrows and the flash timing. It overrides CanGoLeft and CanGoRight so the arrows reflect the
 * ends of the list. The text box is refreshed from the selected index on every update.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI.Localization;
using SyroZo.GraphicalUI;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.UI.Localization;
using SyroZo.UI.Forms;
#endregion

namespace FreedomQuest.Common.UI.MainMenu
{
    /// <summary>
    /// A button which shows a selection of several choices when highlighted.
    /// </summary>
    class OptionsMultiChoiceSlider : OptionsSlider
    {
        #region Fields

        GameServices gameServices;

        List<ILocalizedContent<string>> choices;
        int selectedIndex;

        GraphicalTextBox textBox;

        #endregion

        #region Initialization

        public OptionsMultiChoiceSlider(GameServices gameServices, List<ILocalizedContent<string>> choices)
            : base(gameServices)
        {
            // Rejecting null and empty lists guarantees that choices.Count - 1 is at least 0, so
            // the clamped SelectedIndex always points at a valid element.
            if (choices == null)
            {
                throw new ArgumentNullException("choices");
            }

            if (choices.Count == 0)
            {
                throw new ArgumentException("choices");
            }

            this.gameServices = gameServices;
            this.choices = choices;
            Initialize();
        }
        #endregion

        #region Navigation
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                // Out-of-range values are clamped rather than rejected: with three choices, 5
                // becomes 2 and -1 becomes 0.
                if (value > choices.Count - 1)
                {
                    value = choices.Count - 1;
                }

                if (value < 0)
                {
                    value = 0;
                }

                selectedIndex = value;
            }
        }

        #endregion

        #region OptionsSlider Overrides

        protected override bool CanGoLeft
        {
            get
            {
                return selectedIndex > 0;
            }
        }
        protected override bool CanGoRight
        {
            get
            {
                return selectedIndex < choices.Count - 1;
            }
        }

        public override void LeftPressed()
        {
            // The base call runs first, so its CanGoLeft check sees the old index. At index 1 it
            // still starts the arrow flash before the index drops to 0 and CanGoLeft turns false.
            base.LeftPressed();
            SelectedIndex -= 1;
        }

        public override void RightPressed()
        {
            base.RightPressed();
            // At the last choice, the base call skips the flash and the clamp leaves the index
            // unchanged.
            SelectedIndex += 1;
        }

        #endregion

        #region Update

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // The base update runs first, then the displayed text is set from the current index.
            UpdateTextBox();
        }

        private void UpdateTextBox()
        {
            textBox.Text = choices[selectedIndex];
        }

        #endregion
        
        #region Initialization

        void Initialize()
        {
            var scene = gameServices.GraphicsServices.SceneManager;
            var contentProvider = gameServices.UIServices.ContentProvider;

            // Text
            textBox = new GraphicalTextBox(scene);
            textBox.ZOrder.RelativeValue = 3;
            // Size comes from the base class's background image, which the base constructor has
            // already loaded, so the text area covers the whole slider.
            textBox.TextAreaSize = Size;
            textBox.Font = contentProvider.GetFont("SmallFont");
            textBox.Color = Color.White;
            textBox.Format.LineAlignment = SyroZo.UI.TextAlignment.Center;
            textBox.Format.VerticalAlignment = SyroZo.UI.TextAlignment.Center;
            // A zero alpha makes the text shadow fully transparent.
            textBox.Format.ShadowColor = new Color(0, 0, 0, 0);
            Children.Add(textBox);
        }

        #endregion
    }
}
