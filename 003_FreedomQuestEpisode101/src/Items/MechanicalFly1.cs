/*
 * Makes an item hover around the position it had on its first update by adding a two-octave Perlin
 * noise offset each frame; the result is a pure translation, so any rotation or scale of the item
 * is dropped.
 */
using Microsoft.Xna.Framework;

using Tools.ContentObjects.GameObjectsPipeline;
using Tools.GameTypes.GameObjects.Items;

using SyroZo.Utilities.NoiseGeneration;

using FreedomQuest.Common.Services;
using FreedomQuest.Common.Items;
using SyroZo.Utilities.Core;
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.ContentObjects;
using FreedomQuest.Common.Characters;

namespace FreedomQuest.Episode101.Items
{
    class MechanicalFly1 : Item
    {
        private AdvancedNoiseGenerator noiseGenerator;
        private GameServices gameServices;

        Matrix defaultTransformation;
        bool firstUpdate = true;

        public MechanicalFly1(GameObjectData data, GameServices gameServices) : base(data, gameServices)
        {
            this.gameServices = gameServices;
            noiseGenerator = new AdvancedNoiseGenerator(new PerlinNoiseGenerator());
            noiseGenerator.Frequency = 10.0f;
            noiseGenerator.Amplitude = 0.15f;
            noiseGenerator.Octaves = 2;
            noiseGenerator.Persistence = 0.3f;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            if (this.firstUpdate)
            {
                // Captured once, so later outside changes to WorldTransformation are overwritten
                // on the next update.
                this.defaultTransformation = this.WorldTransformation;
                this.firstUpdate = false;
            }

            // Advancing the phase and sampling at a fixed point gives a smoothly wandering offset;
            // at 60 frames per second each frame adds about 0.001 on every axis.
            this.noiseGenerator.Phase += new Vector3(elapsedTime * 0.06f);
            Vector3 targetTranslation = this.defaultTransformation.Translation + this.noiseGenerator.GetSample(Vector3.Zero);
            this.WorldTransformation = Matrix.CreateTranslation(targetTranslation);

            base.OnUpdate(elapsedTime);
        }
    }
}
