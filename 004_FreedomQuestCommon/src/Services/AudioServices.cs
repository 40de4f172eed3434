/*
 * Owns the game's audio engine and one volume object per audio category. The constructor builds an
 * AudioManager from the engine, wave bank and sound bank files under the startup path, and creates
 * an AudioCategory for each of the four categories. ComplyWithConfiguration copies volumes from
 * the game options into this cache and the categories. Update advances each category and then the
 * manager, and moves the 3D listener to match the primary camera. Other code reaches the manager
 * and the categories through the properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyroZo.Audio;
using FreedomQuest.Common.Configuration;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Common.Services
{
    public class AudioServices
    {
        GameServices gameServices;
        AudioManager audioManager;
        Dictionary<AudioCategories, AudioCategory> audioCategories = new Dictionary<AudioCategories, AudioCategory>();
        /// <summary>
        /// Holds 1.0 until ComplyWithConfiguration copies the configured master volume, whose
        /// AudioOptions default is 0.5.
        /// </summary>
        float masterVolume = 1.0f;

        public AudioServices(GameServices gameServices)
        {
            this.gameServices = gameServices;

            // All paths are built from the startup directory. The in-memory bank is passed in its
            // own array, apart from the music and speech banks.
            audioManager = new AudioManager(Path.Combine(gameServices.DiskServices.StartupPath, "Content/Audio/Audio.xgs"),
                                            new string[]{
                                                            Path.Combine(gameServices.DiskServices.StartupPath, "Content/Audio/InMemory Bank.xwb")
                                                        },
                                            new string[]{
                                                            Path.Combine(gameServices.DiskServices.StartupPath, "Content/Audio/Music Bank.xwb"),
                                                            Path.Combine(gameServices.DiskServices.StartupPath, "Content/Audio/Speech Bank.xwb")
                                                        },
                                            Path.Combine(gameServices.DiskServices.StartupPath, "Content/Audio/Sound Bank.xsb"));

            // Each category is given this service instance along with its own key.
            audioCategories[Configuration.AudioCategories.Effect] = new AudioCategory(this, Configuration.AudioCategories.Effect);
            audioCategories[Configuration.AudioCategories.Music] = new AudioCategory(this, Configuration.AudioCategories.Music);
            audioCategories[Configuration.AudioCategories.Speech] = new AudioCategory(this, Configuration.AudioCategories.Speech);
            audioCategories[Configuration.AudioCategories.UI] = new AudioCategory(this, Configuration.AudioCategories.UI);
        }

        /// <summary>
        /// Refreshes the cached settings to comply with the configuration.
        /// </summary>
        internal void ComplyWithConfiguration()
        {
            // The options must already be loaded. Volumes is indexed directly, so a category key
            // missing from AudioOptions.Volumes throws KeyNotFoundException.
            GameOptions gameOptions = gameServices.ConfigurationServices.GameOptions;

            this.masterVolume = gameOptions.AudioOptions.MasterVolume;

            // Only the Effect, Music and Speech categories get their volume from the options here.
            // The UI entry in AudioOptions.Volumes is not read.
            audioCategories[Configuration.AudioCategories.Effect].SetVolume(gameOptions.AudioOptions.Volumes[Configuration.AudioCategories.Effect]);
            audioCategories[Configuration.AudioCategories.Music].SetVolume(gameOptions.AudioOptions.Volumes[Configuration.AudioCategories.Music]);
            audioCategories[Configuration.AudioCategories.Speech].SetVolume(gameOptions.AudioOptions.Volumes[Configuration.AudioCategories.Speech]);
        }

        public void Update(float elapsedTime)
        {
            // Categories are updated before the manager, so any volume change they make is in
            // place when the manager runs this frame.
            foreach (KeyValuePair<AudioCategories, AudioCategory> pair in audioCategories)
            {
                pair.Value.Update(elapsedTime);
            }

            audioManager.Update(elapsedTime);

            // Update the listener to match the camera.
            ICamera camera = gameServices.GraphicsServices.SceneManager.PrimaryCamera;
            // When position and target coincide, the forward vector would be a normalized zero
            // vector. In that case the listener keeps its previous position and orientation.
            if ((camera.Position - camera.Target).Length() > float.Epsilon)
            {
                audioManager.Listener.Position = camera.Position;
                audioManager.Listener.Forward = Vector3.Normalize(camera.Target - camera.Position);
                audioManager.Listener.Up = camera.UpVector;
            }
        }

        /// <summary>
        /// Gets the audio manager object that was created by this service.
        /// </summary>
        public AudioManager AudioManager
        {
            get
            {
                return this.audioManager;
            }
        }

        /// <summary>
        /// Gets or sets the master volume of the game.
        /// </summary>
        public float MasterVolume
        {
            get
            {
                return this.masterVolume;
            }
            set
            {
                // Changes only this cached value. The next ComplyWithConfiguration call replaces
                // it with the configured master volume.
                this.masterVolume = value;
            }
        }

        /// <summary>
        /// Gets the different audio categories.
        /// </summary>
        public IDictionary<AudioCategories, AudioCategory> AudioCategories
        {
            get
            {
                // Returns the live dictionary, so callers can replace or add categories that
                // Update will then process.
                return this.audioCategories;
            }
        }
    }
}
