/*
 * Builds and runs the main menu's options page. Initialize lays out a background, a back hint and
 * one labelled row per setting. When the form opens, ShowOptions copies the current GameOptions
 * into the rows, and ApplyOptions later copies them back. Each update fades the form, and once it
 * is more than half shown CheckForInput handles one key per update. Up and down move the
 * selection, left and right change the selected row and apply it at once, and Back applies
 * everything, saves and starts the fade-out. The sliders list holds the rows in screen order, and
 * selectedIndex indexes into it.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.GraphicalUI;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.UI.Localization;
using SyroZo.Utilities.Core;
using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.Control;
using FreedomQuest.Common.Services;
#endregion

namespace FreedomQuest.Common.UI.MainMenu
{
    /// <summary>
    /// The options of the main menu: one slider per setting of the game options. Up and down pick
    /// a setting, left and right change it at once, and Back applies everything and saves the
    /// options file.
    /// </summary>
    class OptionsForm : Form
    {
        #region Fields

        /// <summary>
        /// AddRow derives each row's top from these two values: rows start at y 60 and step down by
        /// 44.
        /// </summary>
        const float rowsTop = 60f;
        const float rowHeight = 44f;

        GameServices gameServices;
        /// <summary>
        /// This field backs Enabled. Back clears it directly, which loses nothing because the
        /// setter only acts when the form opens.
        /// </summary>
        bool enabled;
        /// <summary>
        /// Index into sliders of the highlighted row. Select keeps it between 0 and the last row.
        /// </summary>
        int selectedIndex;

        /// <summary>
        /// Every row's slider in the order it was added. This is both the screen order and the
        /// order that up and down walk through.
        /// </summary>
        List<OptionsSlider> sliders = new List<OptionsSlider>();
        /// <summary>
        /// Language images keyed by their asset names. The same keys serve as the culture names
        /// that are read from and written to GameOptions.
        /// </summary>
        Dictionary<string, ILocalizedContent<IImage>> languages = new Dictionary<string, ILocalizedContent<IImage>>();
        /// <summary>
        /// Stays null when there are no language images. ShowOptions touches it only after
        /// ContainsKey succeeds, and CheckForInput only after comparing it with a listed slider.
        /// </summary>
        OptionsImageMultiChoiceSlider language;
        OptionsMultiChoiceSlider hearingImpairedHints;
        OptionsPercentageSlider brightness;
        OptionsMultiChoiceSlider shadows;
        OptionsMultiChoiceSlider postEffects;
        OptionsPercentageSlider masterVolume;
        OptionsPercentageSlider musicVolume;
        OptionsPercentageSlider effectVolume;
        OptionsPercentageSlider speechVolume;
        OptionsMultiChoiceSlider vibration;
        OptionsMultiChoiceSlider invertCameraX;
        OptionsMultiChoiceSlider invertCameraY;

        #endregion

        #region Initialization

        public OptionsForm(GameServices gameServices)
        {
            this.gameServices = gameServices;
            // Initialize reads gameServices, so the field must be set before this call.
            Initialize();
        }

        #endregion

        #region Enabled

        /// <summary>
        /// Gets or sets whether the form is open; opening it shows the current options and selects
        /// the first one.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // Only the change from closed to open refreshes the rows and returns the selection
                // to the first row. Setting true while the form is already open keeps the player's
                // place.
                if (value && !enabled)
                {
                    ShowOptions();
                    Select(0);
                }
                enabled = value;
            }
        }

        #endregion

        #region Update

        protected override void OnUpdate(float elapsedTime)
        {
            // Fades like the other menu forms: one opacity unit per second.
            if (enabled)
            {
                Opacity += elapsedTime;
            }
            else
            {
                Opacity -= elapsedTime;
            }

            // Once the fade-out brings opacity to zero, the form hides and skips both input and
            // base.OnUpdate.
            IsVisible = Opacity > 0f;

            if (!IsVisible)
            {
                return;
            }

            // Input waits for half the fade-in, so the press that opened the form does nothing here.
            if (Opacity > 0.5f && enabled)
            {
                CheckForInput();
            }

            base.OnUpdate(elapsedTime);
        }

        #endregion

        #region Private Helpers

        private void CheckForInput()
        {
            var input = gameServices.InputServices;
            // The keys are checked as one else-if chain, so each update handles a single action.
            // Up wins over Down, and Down wins over the sideways keys and Back.
            if (input.IsKeyPressed(GameActionKey.UnitUp))
            {
                Select(selectedIndex - 1);
            }
            else if (input.IsKeyPressed(GameActionKey.UnitDown))
            {
                Select(selectedIndex + 1);
            }
            else if (input.IsKeyPressed(GameActionKey.UnitLeft) || input.IsKeyPressed(GameActionKey.UnitRight))
            {
                // When both sideways keys are pressed, Left is the one applied.
                if (input.IsKeyPressed(GameActionKey.UnitLeft))
                {
                    sliders[selectedIndex].LeftPressed();
                }
                else
                {
                    sliders[selectedIndex].RightPressed();
                }
                // The language changes only when its own row is changed, so a culture that has no
                // image of its own (such as "neutral") stays until the player picks another.
                if (sliders[selectedIndex] == language)
                {
                    gameServices.ConfigurationServices.GameOptions.CultureName = language.SelectedKey;
                }
                // Every row is written back, not just the one that changed, so the options match
                // all sliders.
                ApplyOptions();
                // Only the quick settings are applied while the form is open; brightness shows at once.
                gameServices.ConfigurationServices.UpdateSystemToComplySimple();
            }
            else if (input.IsKeyPressed(GameActionKey.Back))
            {
                ApplyOptions();
                // Unlike the sideways path, this runs the full UpdateSystemToComply, and it runs
                // before the options are saved.
                gameServices.ConfigurationServices.UpdateSystemToComply();
                // Writes config.txt; with no storage device the options have no file and stay in memory.
                gameServices.ConfigurationServices.GameOptions.Save(gameServices.DiskServices);
                enabled = false;
            }
        }

        private void Select(int index)
        {
            // The selection stops at the first and last settings.
            index = System.Math.Max(0, System.Math.Min(index, sliders.Count - 1));
            // The cue plays only on a real move, so Up on the first row is silent. The cue number
            // cycles 1 to 7 by row; for example, row 9 plays "UI - Menu 3".
            if (index != selectedIndex)
            {
                gameServices.AudioServices.AudioManager.PlayCue("UI - Menu " + (index % 7 + 1));
            }
            selectedIndex = index;
            // After each call exactly one slider is marked as selected.
            for (int i = 0; i < sliders.Count; i++)
            {
                sliders[i].IsSelected = i == selectedIndex;
            }
        }

        /// <summary>
        /// Sets the sliders to the current game options. Brightness 0.5 to 1.5 shows as 0 to 100%.
        /// </summary>
        private void ShowOptions()
        {
            GameOptions options = gameServices.ConfigurationServices.GameOptions;
            // A culture that has no image in the list leaves the language slider on whatever it
            // showed before.
            if (languages.ContainsKey(options.CultureName))
            {
                language.SelectedKey = options.CultureName;
            }
            // On/off rows use index 0 for off and 1 for on, matching the order OnOffSlider adds
            // them.
            hearingImpairedHints.SelectedIndex = options.ShowHearingImpairedHints ? 1 : 0;
            // For example, a brightness of 1.2 shows as 0.7 on the slider, and ApplyOptions adds
            // the 0.5 back.
            brightness.Value = options.GraphisOptions.Brightness - 0.5f;
            // The shadow row's index is the enum value cast to int, so its choices must line up
            // with ShadowQuality's underlying values 0, 1, 2 and so on.
            shadows.SelectedIndex = (int)options.GraphisOptions.ShadowQuality;
            postEffects.SelectedIndex = options.GraphisOptions.PostEffectsEnabled ? 1 : 0;
            masterVolume.Value = options.AudioOptions.MasterVolume;
            musicVolume.Value = options.AudioOptions.Volumes[AudioCategories.Music];
            effectVolume.Value = options.AudioOptions.Volumes[AudioCategories.Effect];
            speechVolume.Value = options.AudioOptions.Volumes[AudioCategories.Speech];
            vibration.SelectedIndex = options.InputOptions.UseVibrationIfAvailable ? 1 : 0;
            invertCameraX.SelectedIndex = options.InputOptions.InvertCameraXAxis ? 1 : 0;
            invertCameraY.SelectedIndex = options.InputOptions.InvertCameraYAxis ? 1 : 0;
        }

        /// <summary>
        /// Writes the slider values, but the language, into the game options.
        /// </summary>
        private void ApplyOptions()
        {
            GameOptions options = gameServices.ConfigurationServices.GameOptions;
            // For each on/off row, only index 1 counts as on.
            options.ShowHearingImpairedHints = hearingImpairedHints.SelectedIndex == 1;
            options.GraphisOptions.Brightness = brightness.Value + 0.5f;
            options.GraphisOptions.ShadowQuality = (ShadowQuality)shadows.SelectedIndex;
            options.GraphisOptions.PostEffectsEnabled = postEffects.SelectedIndex == 1;
            options.AudioOptions.MasterVolume = masterVolume.Value;
            options.AudioOptions.Volumes[AudioCategories.Music] = musicVolume.Value;
            options.AudioOptions.Volumes[AudioCategories.Effect] = effectVolume.Value;
            options.AudioOptions.Volumes[AudioCategories.Speech] = speechVolume.Value;
            options.InputOptions.UseVibrationIfAvailable = vibration.SelectedIndex == 1;
            options.InputOptions.InvertCameraXAxis = invertCameraX.SelectedIndex == 1;
            options.InputOptions.InvertCameraYAxis = invertCameraY.SelectedIndex == 1;
        }

        void Initialize()
        {
            OriginalResolution = new Size(1280, 720);
            IsVisible = false;
            // The form starts hidden and fully transparent, so it appears only after Enabled is
            // set and the fade raises its opacity above zero.
            Opacity = 0f;
            var contentProvider = gameServices.UIServices.ContentProvider;

            GraphicalPictureBox background = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            background.Image = contentProvider.GetImage("Main Menu/Background");
            background.Anchor = AnchorStyles.Center;
            // Relative z-orders put the background at -1, behind the texts at 1 and the sliders at
            // 2.
            background.ZOrder.RelativeValue = -1;
            Controls.Add(background);

            GraphicalTextBox backText = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            backText.Font = contentProvider.GetFont("SmallFont");
            backText.Text = contentProvider.GetGuideText("InventoryBack");
            backText.Anchor = AnchorStyles.Bottom;
            backText.ZOrder.RelativeValue = 1;
            backText.Location = new Vector2(100f, 640f);
            backText.TextAreaSize = new Size(300, 50);
            backText.Format.LineAlignment = TextAlignment.Far;
            backText.Format.VerticalAlignment = TextAlignment.Center;
            backText.Format.ShadowColor = new Color(0, 0, 0, 128);
            backText.Color = Color.White;
            Controls.Add(backText);

            // The languages are the images under UI/Languages; the row is left out when there are none.
            foreach (string languageName in gameServices.DiskServices.UIContent.GetAssetNames("UI/Languages"))
            {
                // Each image is fetched as "Languages/" plus the asset name but stored under the
                // bare name.
                languages[languageName] = contentProvider.GetImage("Languages/" + languageName);
            }
            // When the language row exists it is added first, so it takes index 0 and every later
            // row moves down by one.
            if (languages.Count > 0)
            {
                language = new OptionsImageMultiChoiceSlider(gameServices, languages);
                AddRow("UI_Options_Language", language);
            }

            hearingImpairedHints = AddRow("UI_Options_HearingImpairedHints", OnOffSlider());
            brightness = AddRow("UI_Options_Brightness", new OptionsPercentageSlider(gameServices));

            var shadowChoices = new List<ILocalizedContent<string>>();
            // This adds one localized choice per ShadowQuality name, in the order Enum.GetNames
            // returns, which is sorted by underlying value.
            foreach (string quality in System.Enum.GetNames(typeof(ShadowQuality)))
            {
                shadowChoices.Add(contentProvider.GetText("UI_Options_Shadows" + quality));
            }
            shadows = AddRow("UI_Options_Shadows", new OptionsMultiChoiceSlider(gameServices, shadowChoices));
            postEffects = AddRow("UI_Options_PostEffects", OnOffSlider());
            masterVolume = AddRow("UI_Options_MasterVolume", new OptionsPercentageSlider(gameServices));
            musicVolume = AddRow("UI_Options_MusicVolume", new OptionsPercentageSlider(gameServices));
            effectVolume = AddRow("UI_Options_EffectVolume", new OptionsPercentageSlider(gameServices));
            speechVolume = AddRow("UI_Options_SpeechVolume", new OptionsPercentageSlider(gameServices));
            vibration = AddRow("UI_Options_Vibration", OnOffSlider());
            invertCameraX = AddRow("UI_Options_InvertCameraXAxis", OnOffSlider());
            invertCameraY = AddRow("UI_Options_InvertCameraYAxis", OnOffSlider());
        }

        /// <summary>
        /// Off is added first and on second, which fixes the 0/1 meaning used by ShowOptions and
        /// ApplyOptions.
        /// </summary>
        private OptionsMultiChoiceSlider OnOffSlider()
        {
            var choices = new List<ILocalizedContent<string>>();
            choices.Add(gameServices.UIServices.ContentProvider.GetText("UI_Options_Off"));
            choices.Add(gameServices.UIServices.ContentProvider.GetText("UI_Options_On"));
            return new OptionsMultiChoiceSlider(gameServices, choices);
        }

        /// <summary>
        /// Adds a label and its slider as the next row.
        /// </summary>
        private T AddRow<T>(string labelTextId, T slider) where T : OptionsSlider
        {
            // A row's top comes from the number of rows already added. For example, the third row,
            // with two before it, sits at 60 + 2 × 44 = 148.
            float top = rowsTop + sliders.Count * rowHeight;

            GraphicalTextBox label = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            label.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            label.Text = gameServices.UIServices.ContentProvider.GetText(labelTextId);
            label.Anchor = AnchorStyles.Top;
            label.ZOrder.RelativeValue = 1;
            label.Location = new Vector2(200f, top);
            label.TextAreaSize = new Size(400, (int)rowHeight);
            label.Format.LineAlignment = TextAlignment.Near;
            label.Format.VerticalAlignment = TextAlignment.Center;
            label.Format.ShadowColor = new Color(0, 0, 0, 128);
            label.Color = Color.White;
            Controls.Add(label);

            slider.Anchor = AnchorStyles.Top;
            slider.ZOrder.RelativeValue = 2;
            slider.Location = new Vector2(640f, top);
            Controls.Add(slider);
            // The slider is added to the list last, after its row's top was computed from the
            // count. This keeps each slider's list index equal to its screen row.
            sliders.Add(slider);
            return slider;
        }

        #endregion
    }
}
