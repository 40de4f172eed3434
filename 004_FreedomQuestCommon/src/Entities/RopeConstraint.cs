/*
 * A physical constraint of the rope kind, built either from scene node data or from a save node.
 * Both paths hand the data to the PhysicalConstraint base and then run the shared Initialize step.
 */
using Microsoft.Xna.Framework;
using Tools.ContentObjects.GameScenesPipeline;
using Tools.GameTypes.GameScenes.Nodes;
using System;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Services;

namespace FreedomQuest.Common.Entities
{
    public class RopeConstraint : PhysicalConstraint
    {
        public RopeConstraint(RopeConstraintNodeData constraintProperties, Scene scene, GameServices gameServices)
            : base(constraintProperties, scene)
        {
            this.Initialize(gameServices);
        }

        /// <summary>
        /// Internal, so only code in this assembly can restore a rope from a save node.
        /// </summary>
        internal RopeConstraint(SaveDataNode saveData, Scene scene, GameServices gameServices)
            : base(saveData,  scene)
        {
            this.Initialize(gameServices);
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
        }

        #region Saving and Loading

        public override SaveDataNode GetSaveData()
        {
            SaveDataNode toReturn = base.GetSaveData();
            // Tags the saved node with the rope type name under the entity-type attribute,
            // replacing any value the base wrote there.
            toReturn.Attributes[entityTypeAttributeName] = RopeConstraintTypeName;

            return toReturn;
        }

        public override void LoadFromSavedData(SaveDataNode saveData)
        {
            base.LoadFromSavedData(saveData);
        }

        #endregion

        private void Initialize(GameServices gameServices)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
