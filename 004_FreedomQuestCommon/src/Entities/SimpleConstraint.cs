/*
 * Concrete constraint with no behaviour beyond its base: construction passes straight through, and
 * its only addition is stamping its own type name into save data so
 * PhysicalConstraint.CreateFromSaveData can recreate it.
 */
using Microsoft.Xna.Framework;

using SyroZo.Physics;
using FreedomQuest.Common.SaveLoad;
using Tools.GameTypes.GameScenes.Nodes;
using FreedomQuest.Common.Scenes;

namespace FreedomQuest.Common.Entities
{
    /// <summary>
    /// Constraint class for various use (i.e. connecting two movable spherical object)
    /// </summary>
    /// <remarks>Immutable class.</remarks>
    public class SimpleConstraint : PhysicalConstraint
    {
        #region Construction and Initialization

        public SimpleConstraint(SimpleConstraintNode constraintProperties, Scene scene)
            : base(constraintProperties, scene)
        {
        }

        internal SimpleConstraint(SaveDataNode saveData, Scene scene)
            : base(saveData, scene)
        {
            this.LoadFromSavedData(saveData);
        }

        #endregion

        #region Public Methods
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
        }
        public override SaveDataNode GetSaveData()
        {
            SaveDataNode saveData = base.GetSaveData();
            // Set after the base call so it replaces any type value the base wrote; without it,
            // the node would not be recognised on load.
            saveData.Attributes[entityTypeAttributeName] =
                SimpleConstraintTypeName;

            return saveData;
        }

        public override void LoadFromSavedData(SaveDataNode saveData)
        {
            base.LoadFromSavedData(saveData);
        }
        #endregion
    }
}
