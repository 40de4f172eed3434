/*
 * A portal model whose two plane meshes appear and spin, with a particle effect and a rising buzz,
 * while IsPortalActivated is true. On the first active update it bakes the model's transforms and
 * stops the model updating itself. From then on it writes each plane's world transform by hand: a
 * rotation about its own center that grows by one radian per second. Deactivating hides the
 * planes, zeroes particle power and stops the buzz.
 */
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Scenes;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement.RenderableNodes;
using Tools.GameTypes.GameObjects;
using Tools.ContentObjects.GameObjectsPipeline;
using Tools.ContentObjects.ParticleObjectsPipeline;
using SyroZo.ContentObjects.AnimationPipeline;
using  FreedomQuest.Common.Logic;
using FreedomQuest.Common.Physics;

namespace FreedomQuest.Episode101.Scenes
{
    class PortalWindow : SceneGameObject
    {
        private ParticleObject particle;
        private SoundCue buzzSound;
        private SimpleAudioEmitter audioEmitter;

        private bool isPortalActivated = false;

        private float rotationAngle = 0;
        private List<Object3DSceneNode> portalPlaneObjects = new List<Object3DSceneNode>();
        private List<Matrix> portalPlaneDefaultTransformations = new List<Matrix>();

        public PortalWindow(GameObjectData data, GameServices gameServices)
            :base(data, gameServices)
        {
            foreach (Object3DSceneNode node in GraphicalObject.ModelSceneNode.Children)
            {
                // Only these two child meshes are treated as portal planes; they start hidden.
                if((node.Name == "Cylinder116") || (node.Name == "Cylinder02"))
                {
                    node.RenderEnabled = false;
                    portalPlaneObjects.Add(node);
                }
            }
            // Keeps the last particle the loop visits, so with several particles only that one is
            // driven; with none the field stays null.
            foreach(KeyValuePair<int, ParticleObject> pair in GraphicalObject.Particles)
            {
                particle = pair.Value;
            }
            audioEmitter = new SimpleAudioEmitter();

            buzzSound = new SoundCue("Effects - LaserBeam Buzz", audioEmitter, gameServices.AudioServices);
            buzzSound.Volume = 1.0f;
            buzzSound.Pitch = 0.0f;
        }

        public bool IsPortalActivated
        {
            get
            {
                return isPortalActivated;
            }
            set
            {
                isPortalActivated = value;
                foreach (Object3DSceneNode node in portalPlaneObjects)
                {
                    node.RenderEnabled = value;
                }

                if (value == true)
                {
                    particle.Power = 1.0f;
                }
                else
                {
                    particle.Power = 0.0f;
                }
            }
        }

        protected override void OnUpdate(float elapsedTime)
        {
            if (isPortalActivated == true)
            {
                // Runs once, the first time the portal is active. Updating the model with a zero
                // step settles its world transforms before they are captured. Disabling model
                // updates afterwards keeps the model from overwriting the transforms set below,
                // and it stays disabled after deactivation.
                if(portalPlaneDefaultTransformations.Count != portalPlaneObjects.Count)
                {
                    GraphicalObject.ModelSceneNode.Update(0);
                    GraphicalObject.ModelSceneNode.UpdateEnabled = false;
                    portalPlaneDefaultTransformations.Clear();

                    for (int i = 0; i < portalPlaneObjects.Count; i++)
                    {
                        portalPlaneDefaultTransformations.Add(portalPlaneObjects[i].WorldTransformation);
                    }
                }

                // Angle falls by one radian per elapsed second, so the planes turn at about 57
                // degrees per second about the up axis.
                rotationAngle -= elapsedTime;
                Matrix newTransform = Matrix.CreateFromAxisAngle(Vector3.Up, rotationAngle);

                for (int i = 0; i < portalPlaneObjects.Count; i++)
                {
                    // Stripping the translation and putting it back after the multiply spins each
                    // plane about its own captured position instead of about the world origin.
                    Matrix tempTransform = portalPlaneDefaultTransformations[i];
                    tempTransform.Translation = Vector3.Zero;
                    Matrix finalTransform = newTransform * tempTransform;
                    finalTransform.Translation = portalPlaneDefaultTransformations[i].Translation; 
                    portalPlaneObjects[i].WorldTransformation = finalTransform;
                }

                audioEmitter.Position = WorldTransformation.Translation;
                // Pitch rises by the elapsed seconds on each active frame, and Play is called on
                // each of those frames.
                buzzSound.Pitch += elapsedTime;
                buzzSound.Play();
            }
            else
            {
                buzzSound.Stop();
            }

            base.OnUpdate(elapsedTime);
        }
    }
}
