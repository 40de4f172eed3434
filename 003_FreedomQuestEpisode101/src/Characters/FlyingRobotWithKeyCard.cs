/*
 * A flying robot that may carry a key card. The card's visibility follows the HasKeyCard flag, and
 * the flag is written to and read from save data under the HasKeyCard attribute.
 */
using Microsoft.Xna.Framework;
using SyroZo.SceneManagement.RenderableNodes;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Physics;
using FreedomQuest.Common.Services;
using Tools.ContentObjects.GameObjectsPipeline;
using FreedomQuest.Common.SaveLoad;
using System;
using SyroZo.SceneManagement;

namespace FreedomQuest.Episode101.Characters
{
    class FlyingRobotWithKeyCard : FlyingRobot
    {
        private const string hasKeyCardNodeName = "HasKeyCard";
        
        private bool hasKeyCard = true;
        private Object3DSceneNode keyCardMeshSceneNode;

        public FlyingRobotWithKeyCard(GameObjectData data, GameServices gameServices)
            : base(data, gameServices)
        {
            // Takes the first child named Box10 as the card mesh; if there is none the field stays
            // null and only the flag changes.
            foreach (Object3DSceneNode node in GraphicalObject.ModelSceneNode.Children)
            {
                if (node.Name == "Box10")
                {
                    keyCardMeshSceneNode = node;
                    break;
                }
            }
        }

        public override SaveDataNode GetSaveData()
        {
            SaveDataNode saveData = base.GetSaveData();
            // bool.ToString writes "True" or "False", which Boolean.Parse reads back in
            // LoadFromSavedData.
            saveData.Attributes[hasKeyCardNodeName] = hasKeyCard.ToString();
            
            return saveData;
        }

        public override void LoadFromSavedData(SaveDataNode saveData)
        {
            base.LoadFromSavedData(saveData);
            // Goes through the property rather than the field, so the card mesh's visibility
            // matches the restored flag.
            HasKeyCard = Boolean.Parse(saveData.Attributes[hasKeyCardNodeName]);
        }

        public bool HasKeyCard
        {
            get
            {
                return hasKeyCard;
            }
            set
            {
                hasKeyCard = value;

                if (keyCardMeshSceneNode != null)
                {
                    keyCardMeshSceneNode.RenderEnabled = value;
                }
            }
        }
    }
}
