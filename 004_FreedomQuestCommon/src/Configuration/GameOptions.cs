/*
 * Holds the player's settings (culture, the hearing-impaired hint flag, graphics, audio and input)
 * and converts them to and from a grouped ConfigFile. A new instance takes its defaults from
 * SetDefaults, which picks a culture from the static language list that
 * GetCurrentAvailableLanguages fills, so that method must run first for culture detection to find
 * anything. Load builds such a default instance and overwrites only the settings present in the
 * file. Save writes every setting back and stores volumes as integer percentages. Both stop early
 * when the file name is null or empty, so an instance built that way lives in memory only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Microsoft.Xna.Framework;
using SyroZo.Utilities;
using SyroZo.Utilities.Configuration;
using SyroZo.Utilities.Core;
using SyroZo.UI.Localization;

using FreedomQuest.Common.Services;
using SyroZo.UI;

namespace FreedomQuest.Common.Configuration
{
    public class GameOptions
    {
        #region Configuration File Constants

        /// <summary>
        /// The group and key names below are the exact strings written to and read from the file;
        /// renaming one makes existing files lose that setting, which then falls back to its
        /// default on load.
        /// </summary>
        private const string GeneralOptionsGroupName = "GeneralOptions";
        private const string CultureNameKeyName = "CultureName";
        private const string ShowHearingImpairedHintsKeyName =
            "ShowHearingImpairedHints";

        private const string GraphicsOptionsGroupName = "GraphicsOptions";
        private const string ResolutionKeyName = "Resolution";
        private const string IsFullScreenKeyName = "IsFullScreen";
        private const string PostEffectsEnabledKeyName =
            "PostEffectsEnabled";
        private const string ShadowQualityKeyName = "ShadowQuality";
        private const string BrightnessKeyName = "Brightness";

        private const string AudioOptionsGroupName = "AudioOptions";
        private const string MasterVolumeKeyName = "MasterVolume";
        private const string EffectVolumeKeyName = "EffectVolume";
        private const string MusicVolumeKeyName = "MusicVolume";
        private const string SpeechVolumeKeyName = "SpeechVolume";

        private const string InputOptionsGroupName = "InputOptions";
        private const string ControllerToUseKeyName = "ControllerToUse";
        private const string UseVibrationKeyName = "UseVibration";
        private const string InvertCameraXAxisKeyName = "InvertCameraXAxis";
        private const string InvertCameraYAxisKeyName = "InvertCameraYAxis";
        
        
        #endregion

        #region Fields

        /// <summary>
        /// Kept when SetDefaults finds no language whose name appears in the current culture's
        /// English name, and when a loaded file has no culture entry.
        /// </summary>
        private string cultureName = "neutral";

        /// <summary>
        /// Null or empty turns Save into a no-op; Load passes its own argument here, so a loaded
        /// instance saves back to the file it came from.
        /// </summary>
        private string optionsFileName;

        private bool showHearingImpairedHints;

        private GraphicsOptions graphisOptions = new GraphicsOptions();
        private AudioOptions audioOptions = new AudioOptions();
        private InputOptions inputOptions = new InputOptions();

        /// <summary>
        /// Static, so the last GameServices passed to GetCurrentAvailableLanguages is shared by
        /// every instance.
        /// </summary>
        static GameServices gameServices;
        #endregion

        #region Construction and Initialization

        public GameOptions(string optionsFileName)
        {
            this.optionsFileName = optionsFileName;
            this.SetDefaults();
            
        }
        #endregion

        public string CultureName
        {
            get { return cultureName; }
            set { cultureName = value; }
        }

        public bool ShowHearingImpairedHints
        {
            get { return this.showHearingImpairedHints; }
            set { this.showHearingImpairedHints = value; }
        }
        public GraphicsOptions GraphisOptions
        {
            get { return this.graphisOptions; }
        }

        public AudioOptions AudioOptions
        {
            get { return this.audioOptions; }
        }

        public InputOptions InputOptions
        {
            get { return this.inputOptions; }
        }

        /// <summary>
        /// Static list shared by all instances; SetDefaults reads it, so its contents at
        /// construction time decide the default culture.
        /// </summary>
        static List<string> languages = new List<string>();
        #region Public Methods
        /// <summary>
        /// Builds a fresh ConfigFile holding all four groups in memory and writes it with one call,
        /// so entries in the old file that this code does not write are not carried over.
        /// diskServices may be null; the file is then written without opening or closing the
        /// storage container.
        /// </summary>
        public void Save(DiskServices diskServices)
        {
            if (string.IsNullOrEmpty(optionsFileName))
            {
                return;
            }
            ConfigFile saveFile = new ConfigFile();

            saveFile.AddSettingsGroup(GeneralOptionsGroupName);
            saveFile.SettingGroups[GeneralOptionsGroupName].AddSetting(
                CultureNameKeyName, this.cultureName);
            saveFile.SettingGroups[GeneralOptionsGroupName].AddSetting(
                ShowHearingImpairedHintsKeyName, this.showHearingImpairedHints);

            saveFile.AddSettingsGroup(GraphicsOptionsGroupName);
            // Resolution is stored as a two-element array, width then height, and Load accepts it
            // only when exactly two values come back.
            saveFile.SettingGroups[GraphicsOptionsGroupName].AddSetting(
                ResolutionKeyName, new int[] { this.graphisOptions.Resolution.Width, 
                    this.graphisOptions.Resolution.Height });

            saveFile.SettingGroups[GraphicsOptionsGroupName].AddSetting(
                IsFullScreenKeyName, this.graphisOptions.IsFullScreen);
            saveFile.SettingGroups[GraphicsOptionsGroupName].AddSetting(
                PostEffectsEnabledKeyName, this.graphisOptions.PostEffectsEnabled);
            // The enum is stored as its integer value, and Load casts that integer straight back.
            saveFile.SettingGroups[GraphicsOptionsGroupName].AddSetting(
                ShadowQualityKeyName, (int) this.graphisOptions.ShadowQuality);
            saveFile.SettingGroups[GraphicsOptionsGroupName].AddSetting(
                BrightnessKeyName, this.graphisOptions.Brightness);


            saveFile.AddSettingsGroup(AudioOptionsGroupName);
            // Volumes are held as 0 to 1 floats but stored as whole percentages truncated toward
            // zero: 0.755 is written as 75, and Load turns 75 back into 0.75, so sub-percent
            // detail is lost on each round trip.
            saveFile.SettingGroups[AudioOptionsGroupName].AddSetting(
                MasterVolumeKeyName, (int) (this.audioOptions.MasterVolume * 100));
            saveFile.SettingGroups[AudioOptionsGroupName].AddSetting(
                EffectVolumeKeyName, (int) (this.audioOptions.Volumes[AudioCategories.Effect] * 100));
            saveFile.SettingGroups[AudioOptionsGroupName].AddSetting(
                MusicVolumeKeyName, (int) (this.audioOptions.Volumes[AudioCategories.Music] * 100));
            saveFile.SettingGroups[AudioOptionsGroupName].AddSetting(
                SpeechVolumeKeyName, (int) (this.audioOptions.Volumes[AudioCategories.Speech] * 100));


            saveFile.AddSettingsGroup(InputOptionsGroupName);
            saveFile.SettingGroups[InputOptionsGroupName].AddSetting(
                ControllerToUseKeyName, inputOptions.ControllerToUse.ToString());
            saveFile.SettingGroups[InputOptionsGroupName].AddSetting(
                UseVibrationKeyName, inputOptions.UseVibrationIfAvailable);
            saveFile.SettingGroups[InputOptionsGroupName].AddSetting(
                InvertCameraXAxisKeyName, inputOptions.InvertCameraXAxis);
            saveFile.SettingGroups[InputOptionsGroupName].AddSetting(
                InvertCameraYAxisKeyName, inputOptions.InvertCameraYAxis);
            
            // The controller mappings write their own entries into the same ConfigFile, so they
            // must be added before the single write below.
            this.inputOptions.XBox360ControllerMappings.Save(saveFile);

            // The container is opened only around the write and closed right after it.
            if (diskServices != null)
                diskServices.OpenContainer();

            saveFile.Save(optionsFileName);

            if (diskServices != null)
                diskServices.CloseContainer();
        }

        /// <summary>
        /// Returns null rather than an instance for a null or empty name. Otherwise every group and
        /// key is optional: anything missing keeps the value the constructor set, so an empty or
        /// partial file still yields a complete set of options.
        /// </summary>
        public static GameOptions Load(string optionsFileName)
        {
            if (string.IsNullOrEmpty(optionsFileName))
            {
                return null;
            }
            GameOptions loadData = new GameOptions(optionsFileName);
            ConfigFile loadFile = new ConfigFile(optionsFileName);

            if (loadFile.SettingGroups.ContainsKey(GeneralOptionsGroupName))
            {
                if (loadFile.SettingGroups[GeneralOptionsGroupName].Settings.ContainsKey(CultureNameKeyName))
                    loadData.cultureName =
                        loadFile.SettingGroups[GeneralOptionsGroupName].Settings[CultureNameKeyName].GetValueAsString();
                if (loadFile.SettingGroups[GeneralOptionsGroupName].Settings.ContainsKey(ShowHearingImpairedHintsKeyName))
                    loadData.showHearingImpairedHints =
                        loadFile.SettingGroups[GeneralOptionsGroupName].Settings[ShowHearingImpairedHintsKeyName].GetValueAsBoolean();
            }

            if (loadFile.SettingGroups.ContainsKey(GraphicsOptionsGroupName))
            {
                if (loadFile.SettingGroups[GraphicsOptionsGroupName].Settings.ContainsKey(ResolutionKeyName))
                {
                    int[] temp =
                        loadFile.SettingGroups[GraphicsOptionsGroupName].Settings[ResolutionKeyName].GetValueAsInt32Array();
                    // A malformed resolution such as [1280] or [1280, 720, 0] is ignored, and the
                    // default resolution is kept.
                    if (temp.Length == 2)
                        loadData.graphisOptions.Resolution = new Size(temp[0], temp[1]);
                }
                if (loadFile.SettingGroups[GraphicsOptionsGroupName].Settings.ContainsKey(IsFullScreenKeyName))
                    loadData.graphisOptions.IsFullScreen =
                        loadFile.SettingGroups[GraphicsOptionsGroupName].Settings[IsFullScreenKeyName].GetValueAsBoolean();
                if (loadFile.SettingGroups[GraphicsOptionsGroupName].Settings.ContainsKey(PostEffectsEnabledKeyName))
                    loadData.graphisOptions.PostEffectsEnabled =
                        loadFile.SettingGroups[GraphicsOptionsGroupName].Settings[PostEffectsEnabledKeyName].GetValueAsBoolean();
                if (loadFile.SettingGroups[GraphicsOptionsGroupName].Settings.ContainsKey(ShadowQualityKeyName))
                    loadData.graphisOptions.ShadowQuality =
                        (ShadowQuality) loadFile.SettingGroups[GraphicsOptionsGroupName].Settings[ShadowQualityKeyName].GetValueAsInt32();
                if (loadFile.SettingGroups[GraphicsOptionsGroupName].Settings.ContainsKey(BrightnessKeyName))
                    loadData.graphisOptions.Brightness =
                        loadFile.SettingGroups[GraphicsOptionsGroupName].Settings[BrightnessKeyName].GetValueAsSingle();

            }

            if (loadFile.SettingGroups.ContainsKey(AudioOptionsGroupName))
            {
                // The cast applies to the integer before the division, so the division is done in
                // floating point: 75 gives 0.75, 150 gives 1.5 and is clamped to 1.0, and -10 is
                // clamped to 0.0.
                if (loadFile.SettingGroups[AudioOptionsGroupName].Settings.ContainsKey(MasterVolumeKeyName))
                    loadData.audioOptions.MasterVolume = MathHelper.Clamp(
                        (float) loadFile.SettingGroups[AudioOptionsGroupName].Settings[MasterVolumeKeyName].GetValueAsInt32() / 100, 0.0f, 1.0f);
                if (loadFile.SettingGroups[AudioOptionsGroupName].Settings.ContainsKey(EffectVolumeKeyName))
                    loadData.audioOptions.Volumes[AudioCategories.Effect] = MathHelper.Clamp(
                        (float) loadFile.SettingGroups[AudioOptionsGroupName].Settings[EffectVolumeKeyName].GetValueAsInt32() /100, 0.0f, 1.0f);
                if (loadFile.SettingGroups[AudioOptionsGroupName].Settings.ContainsKey(MusicVolumeKeyName))
                    loadData.audioOptions.Volumes[AudioCategories.Music] = MathHelper.Clamp(
                        (float) loadFile.SettingGroups[AudioOptionsGroupName].Settings[MusicVolumeKeyName].GetValueAsInt32() / 100, 0.0f, 1.0f);
                if (loadFile.SettingGroups[AudioOptionsGroupName].Settings.ContainsKey(SpeechVolumeKeyName))
                    loadData.audioOptions.Volumes[AudioCategories.Speech] = MathHelper.Clamp(
                        (float) loadFile.SettingGroups[AudioOptionsGroupName].Settings[SpeechVolumeKeyName].GetValueAsInt32() / 100, 0.0f, 1.0f);

            }

            if (loadFile.SettingGroups.ContainsKey(InputOptionsGroupName))
            {
                if (loadFile.SettingGroups[InputOptionsGroupName].Settings.ContainsKey(ControllerToUseKeyName))
                {
                    try
                    {
                        loadData.inputOptions.ControllerToUse = ControllerTypes.XBOX360Controller;
                    }
                    catch (Exception e)
                    {
                        throw new ApplicationException("An error occured during getting controller type fro config file.", e);
                    }
                }
                if (loadFile.SettingGroups[InputOptionsGroupName].Settings.ContainsKey(UseVibrationKeyName))
                    loadData.inputOptions.UseVibrationIfAvailable =
                        loadFile.SettingGroups[InputOptionsGroupName].Settings[UseVibrationKeyName].GetValueAsBoolean();
                if (loadFile.SettingGroups[InputOptionsGroupName].Settings.ContainsKey(InvertCameraXAxisKeyName))
                    loadData.inputOptions.InvertCameraXAxis =
                        loadFile.SettingGroups[InputOptionsGroupName].Settings[InvertCameraXAxisKeyName].GetValueAsBoolean();
                if (loadFile.SettingGroups[InputOptionsGroupName].Settings.ContainsKey(InvertCameraYAxisKeyName))
                    loadData.inputOptions.InvertCameraYAxis =
                        loadFile.SettingGroups[InputOptionsGroupName].Settings[InvertCameraYAxisKeyName].GetValueAsBoolean();
            }
            // The mappings are read from the whole file whether or not the input group exists,
            // matching Save, which writes them into the same file.
            loadData.inputOptions.XBox360ControllerMappings.Load(loadFile);
            return loadData;
        }

        /// <summary>
        /// Replaces the static language list with the asset names found under UI/Languages in the
        /// UI content and keeps gameServices in a static field. Instances created afterward use the
        /// new list in SetDefaults; existing instances keep the culture they already have.
        /// </summary>
        public static void GetCurrentAvailableLanguages(GameServices gameServices)
        {
            GameOptions.gameServices = gameServices;
            Dictionary<string, ILocalizedContent<IImage>> images = new Dictionary<string, ILocalizedContent<IImage>>();

            IEnumerable<string> assetNames =
                gameServices.DiskServices.UIContent.GetAssetNames("UI/Languages");
            languages.Clear();
            foreach (string language in assetNames)
            {
                languages.Add(language);
            }
        }
        #endregion

        #region Main Options Code
        /// <summary>
        /// Picks the first language, in list order, whose name occurs case-insensitively inside the
        /// current culture's English name. For example, an English name of "French (France)" and a
        /// list entry "french" set cultureName to "french". With an empty list or no match,
        /// cultureName stays "neutral". Only the culture is set here; the other options keep their
        /// field initializers.
        /// </summary>
        private void SetDefaults()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;


            foreach (string language in languages)
            {
                if (culture.EnglishName.ToLower().Contains(language.ToLower()))
                {
                    cultureName = language;
                    break;
                }
            }
            
        }

        #endregion
    }
}
