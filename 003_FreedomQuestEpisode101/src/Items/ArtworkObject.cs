/*
 * Fades an item's meshes in or out depending on whether its assigned artwork is unlocked, and
 * plays a 3D cue once when it becomes unlocked. The constructor keeps one particle object and
 * records each child mesh's default diffuse alpha. OnUpdate scales those alphas by a single
 * opacity value, which rises while the artwork is locked and falls once it is unlocked. The
 * Artwork property must be set before the first update, because OnUpdate reads it directly.
 */
using System.Collections.Generic;
using FreedomQuest.Common.Unlockables;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.SaveLoad;
using Microsoft.Xna.Framework;
using Tools.ContentObjects.ParticleObjectsPipeline;
using SyroZo.Audio;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderableNodes;
using Tools.ContentObjects.GameObjectsPipeline;

namespace FreedomQuest.Episode101.Items
{
    class ArtworkObject : Item
    {
        private GameServices gameServices;
        private ParticleObject particle;
        private Artwork artwork;
        private float opacity;
        private List<float> defaultOpacities = new List<float> ();
        /// <summary>
        /// Starts true so that no cue plays for artwork that is already unlocked when it is
        /// assigned; the setter clears it only for locked artwork.
        /// </summary>
        private bool hasPlayedUnlockedSound = true;

        public ArtworkObject(GameObjectData data, GameServices gameServices)
            : base(data, gameServices)
        {
            this.gameServices = gameServices;
            // Each pass overwrites the field, so the value of the last entry enumerated is kept.
            foreach (KeyValuePair<int, ParticleObject> cur in GraphicalObject.Particles)
                particle = cur.Value;

            //### Get the default values of each mesh's opacity.

            foreach (Object3DSceneNode object3D in GraphicalObject.ModelSceneNode.Children)
            {
                MaterialProperties material = object3D.OverrideMaterial.Value;
                // W is the diffuse alpha. These values are stored by position, and OnUpdate reads
                // them back in the same child order.
                defaultOpacities.Add(material.MaterialDiffuse.Value.W);
            }

        }

        public Artwork Artwork
        {
            get { return artwork; }
            set
            {
                artwork = value;

                //### Check if unlocked.
                if (!artwork.IsUnlocked)
                {
                    hasPlayedUnlockedSound = false;
                    // Locked artwork starts invisible and fades in; unlocked artwork starts at its
                    // default alpha and fades out.
                    opacity = 0;

                }
                else
                    opacity = 1;
            }
        }

  

        public override SaveDataNode GetSaveData()
        {
            // Nothing is saved for this item; its state is read from artwork.IsUnlocked on each
            // update.
            return null;
        }
        public override void LoadFromSavedData(SaveDataNode saveData)
        {
        }

        protected override void OnUpdate(float elapsedTime)
        {
            //### Check if unlocked.
            if (artwork.IsUnlocked && !hasPlayedUnlockedSound)
            {
                // The flag is set before playing so the cue fires on only one update after the
                // unlock.
                hasPlayedUnlockedSound = true;
                PlayArtworkSound(WorldTransformation.Translation);
            }

            if (artwork.IsUnlocked)
            {
                particle.Power = 0;
                opacity -= elapsedTime;
            }
            else
            {
                particle.Power = 1;
                opacity += elapsedTime;
            }
            // The range 0..2 lets a locked mesh reach twice its default alpha, e.g. default 0.5
            // gives at most 1.0; after unlocking it takes two units of elapsed time to fall from 2
            // to 0.
            opacity = MathHelper.Clamp(opacity, 0, 2);

            //### Update the opacity of the meshes.
            int count = 0;
            foreach (Object3DSceneNode object3D in GraphicalObject.ModelSceneNode.Children)
            {
                MaterialProperties material = object3D.OverrideMaterial.Value;
                // RGB is forced to white, so only alpha carries the fade.
                material.MaterialDiffuse = new Vector4(1, 1, 1, defaultOpacities[count] * opacity);
                // OverrideMaterial holds a nullable value type, so the edited copy has to be
                // assigned back.
                object3D.OverrideMaterial = material;
                count++;
            }



            base.OnUpdate(elapsedTime);
        }

        private void PlayArtworkSound(Vector3 position)
        {
            SimpleAudioEmitter audioEmitter = new SimpleAudioEmitter();
            audioEmitter.Position = position;
            gameServices.AudioServices.AudioManager.Play3DCue("Effects - Artwork Unlocked", audioEmitter);
        }



   
    }
}
