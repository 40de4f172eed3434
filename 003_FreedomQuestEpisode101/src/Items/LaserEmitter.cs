/*
 * Drives a moving laser beam. While IsOn, the beam mesh slides back and forth between two attached
 * points, a particle and a buzz follow it, and the character in Tag has its health set to zero if
 * the beam's ray crosses its box. The constructor finds the mesh and sets up the sound and
 * particle. The first active update captures the endpoints and orientation. Each later update
 * moves the beam, places the mesh, particle and emitter, and then runs the hit test.
 */
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Tools.ContentObjects.GameObjectsPipeline;
using FreedomQuest.Common.Services;
using SyroZo.Audio;

using Tools.ContentObjects.ParticleObjectsPipeline;
using SyroZo.SceneManagement.RenderableNodes;
using FreedomQuest.Episode101.Characters;
using SyroZo.Utilities.Core;

namespace FreedomQuest.Episode101.Items
{
    class LaserEmitter: Item
    {
        Object3DSceneNode beamMesh;
        Matrix beamDefaultTransformation;
        Vector3 beamStartPosition;
        Vector3 BeamEndPosition;
        /// <summary>
        /// Fraction of the way from beamStartPosition to BeamEndPosition, kept in 0..1.
        /// moveDirection is +1 or -1 and flips at either end.
        /// </summary>
        float beamPosition;
        float moveDirection = 1;

        SoundCue beamBuzzSound;
        SimpleAudioEmitter audioEmitter;
        bool firstUpdate = true;

        /// <summary>
        /// Fraction of the path covered per second, so one end-to-end sweep takes 1 / 0.3, about
        /// 3.3 seconds.
        /// </summary>
        readonly float beamSpeed = 0.3f;

        ParticleObject particle;

        public LaserEmitter(GameObjectData data, GameServices gameServices)
            : base(data, gameServices)
        {
            // If several children are named LaserBeam, the last one wins; if none is, beamMesh
            // stays null.
            foreach (Object3DSceneNode sceneNode in GraphicalObject.ModelSceneNode.Children)
            {
                if (sceneNode.Name == "LaserBeam")
                    beamMesh = sceneNode;
            }

            audioEmitter = new SimpleAudioEmitter();
            beamBuzzSound = new SoundCue("Effects - LaserBeam Buzz", audioEmitter, gameServices.AudioServices);
            beamBuzzSound.Volume = 0.7f;

            particle = gameServices.GameEntityFactory.CreateParticle("LaserBeamParticle");
            GraphicalObject.SceneNode.Children.Add(particle.SceneNode);
        }

        /// <summary>
        /// Must be set before the emitter is turned on, because the hit test reads this character
        /// every frame while IsOn.
        /// </summary>
        public Tag Tag { get; set; }
        /// <summary>
        /// Sets where along the path the beam is, clamped to 0..1, so 1.4 becomes 1 and -0.2
        /// becomes 0. It leaves the direction of travel unchanged.
        /// </summary>
        public float TimeOffset
        {
            get { return beamPosition; }
            set
            {
                if (value < 0)
                    value = 0;
                if (value > 1)
                    value = 1;

                beamPosition = value;
            }
        }

        public bool IsOn { get; set; }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            if (IsOn)
            {
                beamMesh.RenderEnabled = true;

                UpdateBeam(elapsedTime);
                CheckForOcclusion();
            }
            else
            {
                beamMesh.RenderEnabled = false;
                beamBuzzSound.Stop();

                particle.Power = 0;
            }
        }

        private void UpdateBeam(float elapsedTime)
        {
            if (beamMesh == null)
                return;

            // Runs once, on the first frame the beam is on. Updating the model node first makes
            // the mesh's WorldTransformation current before it is captured.
            if (firstUpdate)
            {
                firstUpdate = false;

                GraphicalObject.ModelSceneNode.Update(0);
                beamDefaultTransformation = beamMesh.WorldTransformation;
                foreach (Tools.GameTypes.GameObjects.AttachedObjects.AttachedObject attachedObject in Data.AttachedObjects)
                {
                    if (attachedObject.Name == "BeamStart")
                        beamStartPosition = Vector3.Transform(Vector3.Zero, attachedObject.Offset * beamDefaultTransformation);
                    else if (attachedObject.Name == "BeamEnd")
                        BeamEndPosition = Vector3.Transform(Vector3.Zero, attachedObject.Offset * beamDefaultTransformation);
                }

                // With the translation cleared, the saved matrix keeps only rotation and scale,
                // which are reused below to orient the mesh, the sound and the hit ray.
                beamDefaultTransformation.Translation = Vector3.Zero;
            }

            Vector3 currentBeamPosition = GetBeamPosition(elapsedTime);

            // Stretches the mesh five times along its local Y before applying the saved
            // orientation, then moves it to the current point on the path.
            Matrix beamTransformation = Matrix.CreateScale(1, 5, 1) * beamDefaultTransformation;
            beamTransformation.Translation = currentBeamPosition;
            beamMesh.WorldTransformation = beamTransformation;

            particle.SceneNode.WorldTransformation = Matrix.CreateTranslation(currentBeamPosition);
            particle.Power = 1;

            audioEmitter.Position = beamTransformation.Translation + Vector3.TransformNormal(Vector3.UnitY, beamDefaultTransformation);
            beamBuzzSound.Play();
        }

        private Vector3 GetBeamPosition(float elapsedTime)
        {
            // Ping-pongs along the path. With beamPosition 0.95, elapsedTime 0.5 and direction +1,
            // the sum is 1.1, which is clamped to 1, and the direction flips to -1; the overshoot
            // is dropped, not reflected.
            beamPosition += elapsedTime * moveDirection * beamSpeed;

            if (beamPosition > 1)
            {
                beamPosition = 1;
                moveDirection = -moveDirection;
            }
            else if (beamPosition < 0)
            {
                beamPosition = 0;
                moveDirection = -moveDirection;
            }

            return Vector3.Lerp(beamStartPosition, BeamEndPosition, beamPosition);
        }

        private void CheckForOcclusion()
        {
            Matrix beamTransformation = beamMesh.WorldTransformation;
            Vector3 beamPosition = beamTransformation.Translation;

            // The ray runs from the beam base five direction vectors along the beam, matching the
            // mesh's fivefold stretch.
            Vector3 end_point = beamPosition + Vector3.TransformNormal(Vector3.UnitY, beamDefaultTransformation) * 5;
            LimitedRay ray = new LimitedRay(beamPosition, end_point);

            Vector3 position = Tag.PhysicalCharacter.RigidBody.Position;

            float entityHeight = Tag.CharacterProperties.PhysicalProperties.Height;
            if (Tag.IsCrouching)
                entityHeight *= 0.5f;

            // The box sits on the rigid-body position. It reaches 0.4 of the width out on each
            // horizontal side and the full height upward, or half the height when crouching; for
            // example, width 1 and height 2 while crouching give a 0.8 by 1 by 0.8 box.
            float entityWidth = Tag.CharacterProperties.PhysicalProperties.Width * 0.4f;

            BoundingBox boundingBox = new BoundingBox(position, position);
            boundingBox.Min -= new Vector3(entityWidth, 0, entityWidth);
            boundingBox.Max += new Vector3(entityWidth, entityHeight, entityWidth);

            if (ray.Intersects(boundingBox))
            {
                Tag.GameplayProperties.Health = 0;

                return;
            }
        }

        private void SetCharacterColor(Color color)
        {
            foreach (Object3DSceneNode sceneNode in Tag.GraphicalObject.ModelSceneNode.Children)
            {
                MaterialProperties properties = sceneNode.OverrideMaterial.Value;
                properties.MaterialDiffuse = color.ToVector4();
                sceneNode.OverrideMaterial = properties;
            }
        }
    }
}
