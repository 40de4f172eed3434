using System.Collections.Generic;
using SyroZo.Audio;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderableNodes;
using Tools.ContentObjects.GameObjectsPipeline.Functions;
using Tools.ContentObjects.ParticleObjectsPipeline;
using Tools.GameTypes.GameObjects.AttachedObjects;

namespace Tools.ContentObjects.GameObjectsPipeline.Actions
{
    /// <summary>
    /// Runs the functions of one game object each frame and lets its actions drive the lights,
    /// particle systems and sounds attached to it.
    /// </summary>
    public class ObjectActionManager
    {
        List<ObjectAction> actions;
        Dictionary<int, IFunction> functions = new Dictionary<int, IFunction>();
        IDictionary<int, PointLightSceneNode> lights;
        IDictionary<int, ParticleObject> particles;
        Dictionary<int, AttachedSound> sounds;
        Dictionary<int, BoneAttachment> soundEmitters = new Dictionary<int, BoneAttachment>();
        Dictionary<int, float> fullIntensities = new Dictionary<int, float>();
        float[] previousValues;
        AudioManager audioManager;

        /// <summary>
        /// Creates the functions of the object for its model and places its sounds on their bones.
        /// </summary>
        public ObjectActionManager(List<ObjectAction> actions, List<FunctionData> functions,
                                   ModelSceneNode modelSceneNode,
                                   IDictionary<int, PointLightSceneNode> lights,
                                   IDictionary<int, ParticleObject> particles,
                                   Dictionary<int, AttachedSound> sounds,
                                   AudioManager audioManager)
        {
            this.actions = actions;
            this.lights = lights;
            this.particles = particles;
            this.sounds = sounds;
            this.audioManager = audioManager;
            previousValues = new float[actions.Count];

            foreach (FunctionData function in functions)
            {
                this.functions.Add(function.Id, new AnimationFunction(function, modelSceneNode));
            }
            foreach (KeyValuePair<int, PointLightSceneNode> light in lights)
            {
                fullIntensities.Add(light.Key, light.Value.Intensity);
            }
            foreach (AttachedSound sound in sounds.Values)
            {
                BoneAttachment emitter = new BoneAttachment(modelSceneNode.BonePoses[sound.BoneIndex], sound.Offset, null);
                modelSceneNode.AttachedObjects.Add(emitter);
                soundEmitters.Add(sound.Id, emitter);
            }
        }

        /// <summary>
        /// Gets the functions of the object by id.
        /// </summary>
        public IDictionary<int, IFunction> Functions
        {
            get { return functions; }
        }

        /// <summary>
        /// Computes the function values of this frame and applies the actions.
        /// </summary>
        public void Update(float elapsedTime)
        {
            foreach (AnimationFunction function in functions.Values)
            {
                function.Update();
            }

            for (int i = 0; i < actions.Count; i++)
            {
                ObjectAction action = actions[i];
                float value = functions[action.FunctionId].CurrentValue;
                switch (action.Target)
                {
                    case ObjectActionTargets.Light:
                        lights[action.TargetId].Intensity = value * fullIntensities[action.TargetId];
                        break;
                    case ObjectActionTargets.Particle:
                        particles[action.TargetId].Power = value;
                        break;
                    case ObjectActionTargets.Sound:
                        // A sound starts on the frame the value rises above zero.
                        if (value > 0f && previousValues[i] <= 0f)
                        {
                            audioManager.Play3DCue(sounds[action.TargetId].CueName, soundEmitters[action.TargetId]);
                        }
                        break;
                }
                previousValues[i] = value;
            }
        }
    }
}
