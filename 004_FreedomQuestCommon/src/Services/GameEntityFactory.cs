/*
 * Creates game entities and loads their definition data from the game content manager held by
 * DiskServices. Each loader builds an asset name from a fixed folder prefix and the given id,
 * loads the data, then calls its LoadContent with the same content manager before returning it.
 * Each creation method taking an id loads the data and forwards it to a virtual overload, so a
 * subclass overriding the overloads that take GameObjectData changes the created type for both
 * entry points.
 */
using FreedomQuest.Common.Entities;
using Tools.ContentObjects.GameObjectsPipeline;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Navigation;
using Tools.ContentObjects.ParticleObjectsPipeline;
using Tools.ContentObjects.GameScenesPipeline;

namespace FreedomQuest.Common.Services
{
    public class GameEntityFactory
    {
        private GameServices gameServices;

        public GameEntityFactory(GameServices gameServices)
        {
            this.gameServices = gameServices;
        }

        protected GameServices GameServices
        {
            get { return gameServices; }
        }

        #region Loading data methods

        /// <summary>
        /// Asset names are a fixed content subfolder plus the id, for example "Items/Definitions/"
        /// + "sword". The definitions name their art, which is loaded along with them.
        /// </summary>
        public GameObjectData LoadItemData(string id)
        {
            string assetName = @"Items/Definitions/" + id;
            GameObjectData data = gameServices.DiskServices.GameContent.Load<GameObjectData>(assetName);
            data.LoadContent(gameServices.DiskServices.GameContent);
            return data;
        }

        public GameObjectData LoadCharacterData(string id)
        {
            string assetName = @"Characters/Definitions/" + id;
            GameObjectData data = gameServices.DiskServices.GameContent.Load<GameObjectData>(assetName);
            data.LoadContent(gameServices.DiskServices.GameContent);
            return data;
        }

        public GameObjectData LoadSceneGameObjectData(string id)
        {
            string assetName = @"Scenes/ObjectDefinitions/" + id;
            GameObjectData data = gameServices.DiskServices.GameContent.Load<GameObjectData>(assetName);
            data.LoadContent(gameServices.DiskServices.GameContent);
            return data;
        }

        public GameSceneData LoadSceneFileData(string id)
        {
            string assetName = @"Scenes/Definitions/" + id;
            GameSceneData data = gameServices.DiskServices.GameContent.Load<GameSceneData>(assetName);
            data.LoadContent(gameServices.DiskServices.GameContent);
            return data;
        }

        /// <summary>
        /// The name both locates the definition under "Particles/Definitions/" and becomes the name
        /// of the new ParticleObject, which also receives the graphics services' scene manager.
        /// </summary>
        public ParticleObject CreateParticle(string name)
        {
            string assetName = @"Particles/Definitions/" + name;
            ParticleObjectData data = gameServices.DiskServices.GameContent.Load<ParticleObjectData>(assetName);
            data.LoadContent(gameServices.DiskServices.GameContent);
            return new ParticleObject(data, gameServices.GraphicsServices.SceneManager, name);
        }

        #endregion

        #region Public factory methods

        /// <summary>
        /// Loads the single asset named "Story"; unlike the other loaders it makes no LoadContent
        /// call on the result.
        /// </summary>
        internal Tools.GameTypes.Story.StoryFile LoadStory()
        {
            string assetName = @"Story";
            Tools.GameTypes.Story.StoryFile data = gameServices.DiskServices.GameContent.Load<Tools.GameTypes.Story.StoryFile>(assetName);
            return data;
        }

        public SceneGameObject CreateSceneGameObject(string id)
        {
            return CreateSceneGameObject(LoadSceneGameObjectData(id));
        }

        /// <summary>
        /// Virtual so a subclass can return its own SceneGameObject type; the string overload above
        /// also ends here.
        /// </summary>
        public virtual SceneGameObject CreateSceneGameObject(GameObjectData gameObjectData)
        {
            return new SceneGameObject(gameObjectData, gameServices);
        }
        
        public Item CreateItem(string id)
        {
            return CreateItem(LoadItemData(id));
        }

        public virtual Item CreateItem(GameObjectData gameObjectData)
        {
            return new Item(gameObjectData, gameServices);
        }

        public Character CreateCharacter(string id)
        {
            return CreateCharacter(LoadCharacterData(id));
        }

        public virtual Character CreateCharacter(GameObjectData gameObjectData)
        {
            return new Character(gameObjectData, gameServices);
        }

        /// <summary>
        /// Builds the scene state straight from a saved node, without loading any content.
        /// </summary>
        public virtual SceneState CreateSceneState(Common.SaveLoad.SaveDataNode saveData)
        {
            return new SceneState(saveData);
        }

        /// <summary>
        /// Only constructs a Scene for the id; scene file data is not loaded here,
        /// LoadSceneFileData is a separate call.
        /// </summary>
        public virtual Scene CreateScene(string id)
        {
            return new Scene(id);
        }

        #endregion
   }
}
