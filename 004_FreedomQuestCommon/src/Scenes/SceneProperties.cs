/*
 * Carries a scene's fog, ambient light and music cue settings, filled either from pipeline scene
 * data or from a saved node. ApplyGraphicalProperties pushes the graphical settings into the scene
 * manager's render parameters, and GetSaveData writes all of them back out as a node.
 * LoadFromSavedData reads exactly the attribute names GetSaveData writes, so the two round-trip.
 * Both constructors mark the object loaded, which GetSaveData checks before writing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Audio;
using SyroZo.Physics;
using SyroZo.SceneManagement;
using SyroZo.Utilities.Core;

using FreedomQuest.Common.SaveLoad;
using Tools.ContentObjects.GameScenesPipeline;


namespace FreedomQuest.Common.Scenes
{
    public class SceneProperties
    {
        /// <summary>
        /// Attribute keys shared by GetSaveData and LoadFromSavedData; renaming one means nodes
        /// written under the old key no longer load.
        /// </summary>
        private const string ambientLightName = "AmbientLight";
        private const string fogColorName = "FogColor";
        private const string fogEnabledName = "FogEnabled";
        private const string fogEndName = "FogEnd";
        private const string fogStartName = "FogStart";
        private const string musicCueNameName = "MusicCueName";

        /// <summary>
        /// Set at the end of both constructors; GetSaveData throws while it is false.
        /// </summary>
        private bool loaded;
        private string musicCueName;
        private bool fogEnabled;
        private Color fogColor = Color.White;
        private float fogStart;
        private float fogEnd = 100;
        private Color ambientLight = new Color(64, 64, 64);

        public SceneProperties(GameSceneData gameSceneData)
        {
            this.musicCueName = gameSceneData.MusicalProperties.MusicName;
            this.fogEnabled = gameSceneData.GraphicalProperties.FogEnabled;
            this.fogColor = gameSceneData.GraphicalProperties.FogColor;
            this.fogStart = gameSceneData.GraphicalProperties.FogStart;
            this.fogEnd = gameSceneData.GraphicalProperties.FogEnd;
            this.ambientLight = gameSceneData.GraphicalProperties.AmbientLight;
            this.loaded = true;
        }

        /// <summary>
        /// If an attribute fails to parse, bool.Parse or float.Parse throws and construction fails
        /// before loaded is set.
        /// </summary>
        public SceneProperties(SaveDataNode saveData)
        {
            LoadFromSavedData(saveData);
            this.loaded = true;
        }

        /// <summary>
        /// Copies only the graphical values; the music cue is left to callers that read
        /// MusicCueName.
        /// </summary>
        public void ApplyGraphicalProperties(SceneManager sceneManager)
        {
            sceneManager.RenderServices.RenderParameters.AmbientLight = ambientLight;
            sceneManager.RenderServices.RenderParameters.FogEnabled = fogEnabled;
            sceneManager.RenderServices.RenderParameters.FogColor = fogColor;
            sceneManager.RenderServices.RenderParameters.FogStart = fogStart;
            sceneManager.RenderServices.RenderParameters.FogEnd = fogEnd;
        }

        public virtual SaveDataNode GetSaveData()
        {
            // Refuses to write before the values have been filled in.
            if (loaded == false)
                throw new InvalidOperationException();

            SaveDataNode saveData = new SaveDataNode("SceneGeneralProperties");
            // Colors go through SerializationHelper so that ParseColor can read them back on load.
            saveData.Attributes[ambientLightName] = SerializationHelper.ConvertToString(ambientLight);
            saveData.Attributes[fogColorName] = SerializationHelper.ConvertToString(fogColor);
            // Plain ToString here and Parse on load both use the current culture, so saving and
            // loading must run under matching culture settings.
            saveData.Attributes[fogEnabledName] = fogEnabled.ToString();
            saveData.Attributes[fogEndName] = fogEnd.ToString();
            saveData.Attributes[fogStartName] = fogStart.ToString();
            // A null cue name is stored as an empty string, so after a reload MusicCueName reads
            // back as an empty string rather than null.
            if (musicCueName != null)
                saveData.Attributes[musicCueNameName] = musicCueName.ToString();
            else
                saveData.Attributes[musicCueNameName] = "";

            return saveData;
        }

        /// <summary>
        /// Also called from a constructor, so an override in a derived class runs before that
        /// class's own constructor body.
        /// </summary>
        public virtual void LoadFromSavedData(SaveDataNode saveData)
        {
            ambientLight = SerializationHelper.ParseColor(saveData.Attributes[ambientLightName]);
            fogColor = SerializationHelper.ParseColor(saveData.Attributes[fogColorName]);
            fogEnabled = bool.Parse(saveData.Attributes[fogEnabledName]);
            fogEnd = float.Parse(saveData.Attributes[fogEndName]);
            fogStart = float.Parse(saveData.Attributes[fogStartName]);
            musicCueName = saveData.Attributes[musicCueNameName];
        }

        public string MusicCueName
        {
            get { return musicCueName; }
        }

        public bool FogEnabled
        {
            get { return fogEnabled; }
        }

        public Color FogColor
        {
            get { return fogColor; }
        }

        public float FogStart
        {
            get { return fogStart; }
        }

        public float FogEnd
        {
            get { return fogEnd; }
        }

        public Color AmbientLight
        {
            get { return ambientLight; }
        }
    }
}
