/*
 * Base entity for constraints that join two scene objects, each named by an integer id and an
 * offset vector. Instances are built either from a ConstraintNode or from save data.
 * CreateFromSaveData reads the entity type attribute to choose the concrete subclass. On the
 * save-data path, the ids and offsets are filled by LoadFromSavedData, the inverse of GetSaveData.
 */
using System;
using System.Linq;

using SyroZo.Physics;
using Microsoft.Xna.Framework;

using FreedomQuest.Common.SaveLoad;
using Tools.GameTypes.GameScenes.Nodes;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Services;

namespace FreedomQuest.Common.Entities
{
    /// <summary>
    /// Abstract base class for physical constraints in FreedomQuest.
    /// </summary>
    /// <remarks>
    /// Game entity wrapper for a SyroZo.Physics.Constraint.
    /// </remarks>
    public abstract class PhysicalConstraint : GameEntity
    {
        #region String Constants

        /// <summary>
        /// A subclass writes one of these names in GetSaveData, and CreateFromSaveData compares
        /// against them by exact string match; a name matching neither throws.
        /// </summary>
        protected const string SimpleConstraintTypeName = "SimpleConstraint";
        protected const string RopeConstraintTypeName = "RopeConstraint";

        /// <summary>
        /// Attribute keys for the saved ids and offsets; GetSaveData and LoadFromSavedData must use
        /// the same keys.
        /// </summary>
        private const string object1IdName = "Object1ID";
        private const string object1OffsetName = "Object1Offset";

        private const string object2IdName = "Object2ID";
        private const string object2OffsetName = "Object2Offset";
        #endregion


        #region Fields

        private int object1Id;
        private Vector3 object1Offset;

        private int object2Id;
        private Vector3 object2Offset;


        /// <summary>
        /// The scene this constraint was created for; the parameterless constructor leaves it null.
        /// </summary>
        private Scene scene;
        #endregion

        #region Construction and Initialization

        /// <summary>
        /// Factory method for constructing instances of this class.
        /// </summary>
        /// <param name="saveData">The type and save-data node from which to create the constraint.</param>
        /// <param name="scene">The scene into which to load the constraint later.</param>
        public static PhysicalConstraint CreateFromSaveData(SaveDataNode saveData, Scene scene, GameServices gameServices)
        {
            // The comparison is exact and case-sensitive, so a node typed "simpleconstraint" falls
            // through to the exception.
            if (saveData.Attributes[entityTypeAttributeName] == SimpleConstraintTypeName)
            {
                return new SimpleConstraint(saveData, scene);
            }

            if (saveData.Attributes[entityTypeAttributeName] == RopeConstraintTypeName)
            {
                return new RopeConstraint(saveData, scene, gameServices);
            }

            throw new ApplicationException("Unexpected constraint type name: " +
                saveData.Attributes[entityTypeAttributeName]);
        }


        /// <summary>
        /// The ids and offsets are copied once as values, so later changes to the node do not reach
        /// this constraint.
        /// </summary>
        protected PhysicalConstraint(ConstraintNode constraintProperties, Scene scene)
        {
            this.object1Id = constraintProperties.Node1Id;
            this.object1Offset = constraintProperties.Node1Offset;

            this.object2Id = constraintProperties.Node2Id;
            this.object2Offset = constraintProperties.Node2Offset;

            this.scene = scene;
            this.EnabledChanged += new EventHandler(OnEnabledChanged);
        }

        /// <summary>
        /// Protected constructor for strongly typed saved-data constructor.
        /// </summary>
        protected PhysicalConstraint(SaveDataNode saveData, Scene scene)
        {
            this.scene = scene;

            // This virtual call is made from the base constructor, so a subclass override runs
            // before that subclass's own constructor body executes.
            LoadFromSavedData(saveData);
        }

        protected PhysicalConstraint()
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the four constraint attributes on top of what the base entity writes; subclasses
        /// call this first and then set the type attribute.
        /// </summary>
        public override SaveDataNode GetSaveData()
        {
            SaveDataNode saveData = base.GetSaveData();

            saveData.Attributes[object1IdName] =
                object1Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
            saveData.Attributes[object1OffsetName] =
                SerializationHelper.ConvertToString(object1Offset);

            saveData.Attributes[object2IdName] =
                object2Id.ToString();
            saveData.Attributes[object2OffsetName] =
                SerializationHelper.ConvertToString(object2Offset);

            return saveData;
        }

        public override void LoadFromSavedData(SaveDataNode saveData)
        {
            base.LoadFromSavedData(saveData);

            // int.Parse throws FormatException for non-numeric text, so a damaged id aborts the
            // load instead of falling back to a default.
            object1Id = int.Parse(saveData.Attributes[object1IdName],
                System.Globalization.CultureInfo.InvariantCulture);
            object1Offset = SerializationHelper.ParseVector3(
                saveData.Attributes[object1OffsetName]);

            object2Id = int.Parse(saveData.Attributes[object2IdName]);
            object2Offset = SerializationHelper.ParseVector3(
                saveData.Attributes[object2OffsetName]);
        }

        #endregion

        #region Private Methods

        private void OnEnabledChanged(object sender, EventArgs e)
        {
        }

        #endregion
    }
}
