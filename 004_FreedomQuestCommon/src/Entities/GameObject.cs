using Microsoft.Xna.Framework;
using Tools.ContentObjects.GameObjectsPipeline;
using Tools.ContentObjects.GameObjectsPipeline.Actions;
using Tools.GameTypes.GameObjects.AttachedObjects;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Common.Services;

namespace FreedomQuest.Common.Entities
{
    /// <summary>
    /// A game entity that has a position and an orientation in 3D space.
    /// </summary>
    public abstract class GameObject : GameEntity, SyroZo.Utilities.Core.IObject3D, SyroZo.Utilities.Core.IPositioned3D
    {
        GameObjectData data;

        GraphicalGameObject graphicalObject;
        DummyGameObject dummyObject;

        ObjectActionManager actionManager;

        const string positionName = "Position";
        const string orientationName = "Orientation";


        /// <summary>
        /// Initializes a new instance of a <c>GameObject</c>.
        /// </summary>
        /// <param name="data"> The data containing all the info of the game object. </param>
        /// <param name="gameServices"> The game services. </param>
        protected GameObject(GameObjectData data, GameServices gameServices)
        {
            this.data = data;

            // Check if this gameobject has a mesh,
            // if that's the case, load it up,
            // otherwise, make a dummy gameobject.
            if (data.Mesh != null)
            {
                // Objects with a mesh get a scene node and an action manager. Objects without one
                // get only a dummy box, and ActionManager stays null.
                graphicalObject = new GraphicalGameObject(data, gameServices.GraphicsServices.SceneManager);

                // Start playing the first animation, if any..
                if (graphicalObject.ModelSceneNode.AnimationControllers.Count > 0)
                {
                    SyroZo.ContentObjects.AnimationPipeline.IAnimationController initialAnimationController = null;

                    // An animation named "InitialState" wins. Otherwise the first listed animation
                    // drives every bone.
                    graphicalObject.ModelSceneNode.AnimationControllers.TryGetValue("InitialState", out initialAnimationController);
                    if (initialAnimationController == null)
                    {
                        initialAnimationController = graphicalObject.ModelSceneNode.AnimationControllers[graphicalObject.ModelSceneNode.Animations[0].Name];
                    }

                    foreach (var bonePose in graphicalObject.ModelSceneNode.BonePoses)
                    {
                        bonePose.CurrentController = initialAnimationController;
                    }
                }


                var sounds = new System.Collections.Generic.Dictionary<int, AttachedSound>();
                foreach (var attachedObject in data.AttachedObjects)
                {
                    if (attachedObject is AttachedSound)
                    {
                        // Sounds are keyed by their attached-object id. Two sounds with the same
                        // id make Add throw.
                        sounds.Add(attachedObject.Id, attachedObject as AttachedSound);
                    }
                }

                actionManager = new ObjectActionManager(data.Actions, data.Functions,
                                                        graphicalObject.ModelSceneNode,
                                                        graphicalObject.Lights,
                                                        graphicalObject.Particles,
                                                        sounds,
                                                        gameServices.AudioServices.AudioManager);
            }
            else
            {
                dummyObject = new DummyGameObject(data.DummyMeshProperties);
            }

            // Enabling attaches the graphics to the root scene node, and disabling detaches them.
            this.EnabledChanged += new System.EventHandler(OnEnabledChanged);
        }
        
        #region IObject3D members
        /// <summary>        
        /// Gets the bounding volume of the object in 3D space.
        /// </summary>
        /// <value> The object's bounding volume. </value>
        public SyroZo.Utilities.Core.IBoundingVolume BoundingVolume
        {
            get 
            {
                if (graphicalObject != null)
                {
                     return graphicalObject.ModelSceneNode.BoundingVolume; 
                }
                // For objects without a mesh, the dummy's bounds are used.
                return dummyObject.BoundingVolume;
            }
        }
        
        /// <summary>
        /// Gets or sets the world transformation of the object in 3D space.
        /// </summary>
        public abstract Matrix WorldTransformation
        {
            get;
            set;
            
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Gets the data containing all the info of the game object.
        /// </summary>
        protected GameObjectData Data
        {
            get
            {
                return data;
            }
        }
        /// <summary>
        /// Gets the object containing info about the game object graphics, such as its 3d model.
        /// </summary>
        public GraphicalGameObject GraphicalObject
        {
            get
            {
                return graphicalObject;
            }
        }

        /// <summary>
        /// Gets the object containing info about the game object as a cube,
        /// for objects that doesn't have a 3d model,
        /// such as character objects.
        /// </summary>
        public DummyGameObject DummyObject
        {
            get
            {
                return dummyObject;
            }
        }

        /// <summary>
        /// Gets the action manager, that gives access to the object functions
        /// that can be called by other objects,
        /// or if there's a trigger object attached to this game object,
        /// it also works independently from external calls.
        /// </summary>
        public ObjectActionManager ActionManager
        {
            get
            {
                return actionManager;
            }
        }

        #endregion Public Properties
        
        #region Protected Methods

        void OnEnabledChanged(object sender, System.EventArgs e)
        {
            AttachDetachGraphicalObject();
        }

        /// <summary>
        /// Update the game object.
        /// </summary>
        /// <param name="elapsedTime"> The elapsed time since last update. </param>
        protected override void OnUpdate(float elapsedTime)
        {
            if (actionManager != null)
            {
                actionManager.Update(elapsedTime);
            }
        }


        void AttachDetachGraphicalObject()
        {
            if (Enabled)
            {
                // The Parent check keeps an already attached node from being added twice.
                if (graphicalObject != null && graphicalObject.SceneNode.Parent == null)
                {
                    graphicalObject.SceneNode.AddToRootSceneNode();
                }
            }
            else
            {
                if (graphicalObject != null)
                {
                    graphicalObject.SceneNode.RemoveFromParent();
                }
            }
        }

        #endregion Protected Methods

        #region Saving/Loading
        public override SaveDataNode GetSaveData()
        {
            var saveData = base.GetSaveData();
            
            if (data.IsCharacter)
            {
                saveData.Name = data.CharacterProperties.Id;
            }
            else
            {
                saveData.Name = data.ItemProperties.Id;
            }

            Vector3 scale;
            Vector3 pos;
            Quaternion rot;
            // Only translation and rotation are saved. Scale is dropped, so a scaled object
            // reloads at scale 1.
            WorldTransformation.Decompose(out scale, out rot, out pos);
            
            saveData.Attributes[positionName] = SerializationHelper.ConvertToString(pos);
            saveData.Attributes[orientationName] = SerializationHelper.ConvertToString(rot);

            return saveData;
        }

        public override void LoadFromSavedData(SaveDataNode saveData)
        {
            base.LoadFromSavedData(saveData);

            var rot = SerializationHelper.ParseQuaternion(saveData.Attributes[orientationName]);
            var pos = SerializationHelper.ParseVector3(saveData.Attributes[positionName]);

            // The matrix is rebuilt from rotation and then translation, which matches the values
            // saved in GetSaveData.
            Matrix world = Matrix.CreateFromQuaternion(rot);
            world.Translation = pos;

            WorldTransformation = world;
        }
        #endregion
    }
}
