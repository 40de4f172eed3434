/*
 * Runs a burning torch for two seconds and then swaps it for a plain "Torch" item. The constructor
 * takes the first particle system and the first light of the graphical object and starts a fire
 * sound. Each update accumulates time and drives particle power, sound volume and light intensity.
 * At the two-second mark it puts out the fire and hands the replacement either to the player's
 * hand or to the scene's item list.
 */
using System.Collections.Generic;
using Tools.ContentObjects.GameObjectsPipeline;
using Tools.ContentObjects.ParticleObjectsPipeline;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.Services;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderableNodes;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Episode101.Items
{
    class IgnitedTorch : Item
    {
        #region Constants
        const string FireCueName = "Effects - FlyingRobotGun";
        const float ignitionDuration = 2.0f;
        const float rampOutDuration = 2.0f;
        #endregion
        #region Fields
        private GameServices gameServices;
        private GameStateManager gameStateManager;
        private ParticleObject particle;
        private SoundCue fireCue;
        private SimpleAudioEmitter audioEmitter;
        private PointLightSceneNode light;
        private float lightIntensity;
        private float timeAfterIgnition;
        #endregion
        #region Constructors
        public IgnitedTorch(GameObjectData data, GameServices gameServices, GameStateManager gameStateManager) : base(data, gameServices)
        {
            this.gameServices = gameServices;
            this.gameStateManager = gameStateManager;
            // Only the first entry of each collection is used; OnUpdate dereferences particle and
            // light, so the object must contain at least one of each.
            foreach (var item in this.GraphicalObject.Particles)
            {
                particle = item.Value;
                break;
            }
            foreach (var item in this.GraphicalObject.Lights)
            {
                light = item.Value;
                lightIntensity = light.Intensity;
                break;
            }
            audioEmitter = new SimpleAudioEmitter();
            fireCue = new SoundCue("Effects - Fire", audioEmitter, gameServices.AudioServices);
            fireCue.Play();
        }
        #endregion
        #region Methods
        protected override void OnUpdate(float elapsedTime)
        {
            audioEmitter.Position = particle.SceneNode.WorldTransformation.Translation;
            timeAfterIgnition += elapsedTime;
            if (timeAfterIgnition >= ignitionDuration)
            {
                particle.Power = 0.0f;
                fireCue.Stop();
                // The new item takes this torch's world transform, and this torch is then
                // disabled.
                Item torch = gameServices.GameEntityFactory.CreateItem("Torch");
                torch.ThisEnabled = true;
                torch.WorldTransformation = this.WorldTransformation;
                this.ThisEnabled = false;
                // A torch carried by a character becomes the player's held object; otherwise the
                // scene's item list swaps this torch for the new one.
                if(this.GameplayProperties.IsACharacterBelonging)
                {
                    gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand = torch;
                }
                else
                {
                    gameStateManager.CurrentScene.Items.Remove(this);
                    gameStateManager.CurrentScene.Items.Add(torch);
                }
                light.Intensity = 0.0f;
            }
            else if (timeAfterIgnition >= 0)
            {
                // Here timeAfterIgnition is below ignitionDuration, so the subtraction is negative
                // and the value before clamping exceeds 1: at 1 second it is 1 - (-1)/2 = 1.5,
                // clamped to 1.
                particle.Power = MathHelper.Clamp(1.0f - (timeAfterIgnition - ignitionDuration) / rampOutDuration, 0.0f, 1.0f);
                fireCue.Volume = particle.Power;
                light.Intensity = particle.Power * lightIntensity;
            }
            else 
            {
                particle.Power = 1.0f;
                fireCue.Volume = 1.0f;
            }
            base.OnUpdate(elapsedTime);
        }
        #endregion
    }
}
