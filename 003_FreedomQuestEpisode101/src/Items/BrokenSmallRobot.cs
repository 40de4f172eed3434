using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Tools.ContentObjects.GameObjectsPipeline;
using Tools.ContentObjects.ParticleObjectsPipeline;
using SyroZo.SceneManagement;
using SyroZo.Utilities.NoiseGeneration;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Services;

namespace FreedomQuest.Episode101.Items
{
    /// <summary>
    /// A wrecked little robot whose sparks and light flicker by noise while the game is playing.
    /// </summary>
    class BrokenSmallRobot : Item
    {
        private GameStateManager gameStateManager;
        private AdvancedNoiseGenerator noiseGenerator;
        private ParticleObject particle;
        private PointLightSceneNode light;
        private float lightIntensity;

        public BrokenSmallRobot(GameObjectData data, GameServices gameServices, GameStateManager gameStateManager)
            : base(data, gameServices)
        {
            this.gameStateManager = gameStateManager;
            noiseGenerator = new AdvancedNoiseGenerator(new PerlinNoiseGenerator());
            noiseGenerator.Frequency = 8.0f;
            noiseGenerator.Amplitude = 1.0f;
            noiseGenerator.Octaves = 2;
            noiseGenerator.Persistence = 0.5f;

            // Only the first particle system and the first light are used, as with the torch.
            foreach (KeyValuePair<int, ParticleObject> pair in GraphicalObject.Particles)
            {
                particle = pair.Value;
                break;
            }
            foreach (KeyValuePair<int, PointLightSceneNode> pair in GraphicalObject.Lights)
            {
                light = pair.Value;
                lightIntensity = light.Intensity;
                break;
            }
        }

        protected override void OnUpdate(float elapsedTime)
        {
            // Outside play (loading, entering, leaving) the robot stays dark.
            float power = 0;
            if (gameStateManager.CurrentGameState == GameStates.Playing)
            {
                noiseGenerator.Phase += new Vector3(elapsedTime * 0.1f);
                // Only noise above zero gives sparks, so they come in short bursts.
                power = MathHelper.Clamp(noiseGenerator.GetSample(Vector3.Zero).X, 0, 1);
            }

            if (particle != null)
                particle.Power = power;
            if (light != null)
                light.Intensity = power * lightIntensity;

            base.OnUpdate(elapsedTime);
        }
    }
}
