using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities.ContentManagement;
using Tools.ContentObjects.GameObjectsPipeline.Actions;
using Tools.ContentObjects.GameObjectsPipeline.Functions;
using Tools.GameTypes.GameObjects.AttachedObjects;

namespace Tools.ContentObjects.GameObjectsPipeline
{
    /// <summary>
    /// The definition of an item, a character or a scene object. The file names its art by asset
    /// name; <see cref="LoadContent"/> loads it.
    /// </summary>
    public class GameObjectData
    {
        private DummyMeshProperties dummyMeshProperties = new DummyMeshProperties();
        private PhysicalAttributes physicalAttributes = new PhysicalAttributes();
        private List<AttachedObject> attachedObjects = new List<AttachedObject>();
        private List<ObjectAction> actions = new List<ObjectAction>();
        private List<FunctionData> functions = new List<FunctionData>();

        /// <summary>
        /// Gets or sets the asset name of the model; empty for an object shown as a box.
        /// </summary>
        public string MeshName { get; set; }

        /// <summary>
        /// Gets or sets the model, or null for an object shown as a box.
        /// </summary>
        [XmlIgnore]
        public Model Mesh { get; set; }

        /// <summary>
        /// Gets or sets whether the object is a character.
        /// </summary>
        public bool IsCharacter { get; set; }

        /// <summary>
        /// Gets or sets the character properties, for characters.
        /// </summary>
        public CharacterPropertiesData CharacterProperties { get; set; }

        /// <summary>
        /// Gets or sets the item properties, for items, scene objects and carried characters.
        /// </summary>
        public ItemPropertiesData ItemProperties { get; set; }

        /// <summary>
        /// Gets or sets the box of an object without a model.
        /// </summary>
        public DummyMeshProperties DummyMeshProperties
        {
            get { return this.dummyMeshProperties; }
            set { this.dummyMeshProperties = value; }
        }

        /// <summary>
        /// Gets or sets the physical body.
        /// </summary>
        public PhysicalAttributes PhysicalAttributes
        {
            get { return this.physicalAttributes; }
            set { this.physicalAttributes = value; }
        }

        /// <summary>
        /// Gets the locators, lights, particle systems and sounds on the bones of the model.
        /// </summary>
        [XmlArrayItem(typeof(AttachedObject)), XmlArrayItem(typeof(AttachedLocator)), XmlArrayItem(typeof(AttachedLight)),
         XmlArrayItem(typeof(AttachedParticleData)), XmlArrayItem(typeof(AttachedSound))]
        public List<AttachedObject> AttachedObjects
        {
            get { return this.attachedObjects; }
            set { this.attachedObjects = value; }
        }

        /// <summary>
        /// Gets the actions that drive lights, particles and sounds from the functions.
        /// </summary>
        public List<ObjectAction> Actions
        {
            get { return this.actions; }
            set { this.actions = value; }
        }

        /// <summary>
        /// Gets the functions, values keyed to the model's animations.
        /// </summary>
        public List<FunctionData> Functions
        {
            get { return this.functions; }
            set { this.functions = value; }
        }

        /// <summary>
        /// Loads the art the definition names: the model, the portrait or thumbnail, and the
        /// textures of the attached particle systems.
        /// </summary>
        public void LoadContent(IContentManager content)
        {
            if (!string.IsNullOrEmpty(MeshName))
            {
                Mesh = content.Load<Model>(MeshName);
            }
            if (CharacterProperties != null && !string.IsNullOrEmpty(CharacterProperties.PortraitImageName))
            {
                CharacterProperties.PortraitImage = content.Load<Texture2D>(CharacterProperties.PortraitImageName);
            }
            if (ItemProperties != null && !string.IsNullOrEmpty(ItemProperties.ThumbnailImageName))
            {
                ItemProperties.ThumbnailImage = content.Load<Texture2D>(ItemProperties.ThumbnailImageName);
            }
            foreach (AttachedObject attachedObject in AttachedObjects)
            {
                if (attachedObject is AttachedParticleData)
                {
                    ((AttachedParticleData)attachedObject).ParticleObjectData.LoadContent(content);
                }
            }
        }
    }
}
