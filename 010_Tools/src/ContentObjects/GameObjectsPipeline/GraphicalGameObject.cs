using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderableNodes;
using Tools.ContentObjects.ParticleObjectsPipeline;
using Tools.GameTypes.GameObjects.AttachedObjects;

namespace Tools.ContentObjects.GameObjectsPipeline
{
    /// <summary>
    /// The graphics of a game object in a scene manager: its model, and the lights and particle
    /// systems attached to the bones of the model.
    /// </summary>
    public class GraphicalGameObject
    {
        SceneNode sceneNode;
        ModelSceneNode modelSceneNode;
        Dictionary<int, PointLightSceneNode> lights = new Dictionary<int, PointLightSceneNode>();
        Dictionary<int, ParticleObject> particles = new Dictionary<int, ParticleObject>();

        /// <summary>
        /// Builds the nodes of the object under one scene node, which is not attached to the scene
        /// yet. The object must have a model.
        /// </summary>
        public GraphicalGameObject(GameObjectData data, SceneManager sceneManager)
        {
            sceneNode = new SceneNode(sceneManager);
            modelSceneNode = new ModelSceneNode(sceneManager, data.Mesh);
            sceneNode.Children.Add(modelSceneNode);

            foreach (AttachedObject attachedObject in data.AttachedObjects)
            {
                if (attachedObject is AttachedLight)
                {
                    AttachedLight lightData = (AttachedLight)attachedObject;
                    PointLightSceneNode light = new PointLightSceneNode(sceneManager);
                    light.Name = lightData.Name;
                    light.Color = lightData.Color;
                    light.Range = lightData.Range;
                    light.Intensity = lightData.Intensity;
                    light.ShadowCastingEnabled = lightData.ShadowCastingEnabled;
                    sceneNode.Children.Add(light);
                    Attach(attachedObject, transform => light.Position = transform.Translation);
                    lights.Add(attachedObject.Id, light);
                }
                else if (attachedObject is AttachedParticleData)
                {
                    ParticleObject particle = new ParticleObject(((AttachedParticleData)attachedObject).ParticleObjectData, sceneManager, attachedObject.Name);
                    sceneNode.Children.Add(particle.SceneNode);
                    Attach(attachedObject, transform => particle.SceneNode.WorldTransformation = transform);
                    particles.Add(attachedObject.Id, particle);
                }
            }
        }

        /// <summary>
        /// Gets the node that holds all the nodes of the object.
        /// </summary>
        public SceneNode SceneNode
        {
            get { return sceneNode; }
        }

        /// <summary>
        /// Gets the node of the model, which places the object.
        /// </summary>
        public ModelSceneNode ModelSceneNode
        {
            get { return modelSceneNode; }
        }

        /// <summary>
        /// Gets the attached lights by attachment id.
        /// </summary>
        public IDictionary<int, PointLightSceneNode> Lights
        {
            get { return lights; }
        }

        /// <summary>
        /// Gets the attached particle systems by attachment id.
        /// </summary>
        public IDictionary<int, ParticleObject> Particles
        {
            get { return particles; }
        }

        void Attach(AttachedObject attachedObject, Action<Matrix> moved)
        {
            modelSceneNode.AttachedObjects.Add(new BoneAttachment(modelSceneNode.BonePoses[attachedObject.BoneIndex], attachedObject.Offset, moved));
        }
    }
}
