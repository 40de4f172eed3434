using System;
using System.Collections.Generic;
using System.Linq;
using FreedomQuest.Common.Characters;
using Microsoft.Xna.Framework;
using Tools.GameTypes.GameScenes.Nodes;
using FreedomQuest.Common.Items;
using Tools.ContentObjects.GameScenesPipeline;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Logic;
using SyroZo.ContentObjects.AnimationPipeline;
using FreedomQuest.Common.CameraDirecting;
using SyroZo.Utilities.Core;
using SyroZo.Physics.RayCasting;
using FreedomQuest.Common.SaveLoad;
using Tools.GameTypes.GameScenes.AI;
using FreedomQuest.Common.UI;

namespace FreedomQuest.Common.Scenes
{
    /// <summary>
    /// This class is used to load and process a complete scene.
    /// A scene consists of sub-lists of entities (such as items, items, characters, etc.)
    /// and provides all the methods to work with these entities and also provides
    /// the ability to serialize a complete scene with all its entities so that the player
    /// can leave it and get back to it later without any loss of information about the scene.
    /// </summary>
    public class Scene
    {
        #region "Scene properites"

        private bool isLoaded;

        private bool enabled;

        private string id;

        private SceneProperties generalProperties;

        private bool isFirstTime;

        private bool isPrepared;

        private SceneGameObjectCollection sceneGameObejcts;

        private ItemCollection items;

        private CharacterCollection characters;

        private ConstraintCollections constraints;

        private LocatorsCollection locators;

        SceneEntryCollection entries;

        private CameraBookmarkCollection cameraBookmarks;

        /// <summary>
        /// "InitialState" is the pose key used when no cut scene has been played yet; scene objects
        /// whose models lack a controller under this key keep their default pose.
        /// </summary>
        string lastCutSceneAnimationPlayed = "InitialState";


        VariableCollection variables = new VariableCollection();

        CharacterBehaviorCollection characterBehaviors = new CharacterBehaviorCollection();

        #endregion

        #region "Public properties"

        /// <summary>
        /// Gets whether the scene object is enabled or not.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // An unchanged value returns early, so entities are not re-attached and
                // OnEnabledChanged is not raised twice for the same state.
                if (enabled == value)
                {
                    // Don't bother changing any thing, we are good with the current state.
                    return;
                }

                enabled = value;
                // Every child entity is switched to the new state before subclasses are told
                // through OnEnabledChanged.
                AttachDetachObjects();

                OnEnabledChanged();
            }
        }

        /// <summary>
        /// Gets the ID.
        /// </summary>
        public string Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Gets the general properties.
        /// </summary>
        public SceneProperties GeneralProperties
        {
            get
            {
                return generalProperties;
            }
        }

        /// <summary>
        /// Gets whether the scene is being load for the first time ever in the game.
        /// </summary>
        public bool IsFirstTime
        {
            get
            {
                return isFirstTime;
            }
        }

        /// <summary>
        /// Gets whether the scene has been prepared for actviation. (For example, any objects to be placed have been placed and so on.)
        /// </summary>
        public bool IsPrepared
        {
            get
            {
                return isPrepared;
            }
        }

        /// <summary>
        /// Gets or sets the last cut scene animation played.
        /// This is updated whenever a cut scene is played and so we can save it
        /// to the disk to start the same animation the next time we play the scene.
        /// </summary>
        internal string LastCutSceneAnimationPlayed
        {
            get
            {
                return lastCutSceneAnimationPlayed;
            }
            set
            {
                lastCutSceneAnimationPlayed = value;
            }
        }

        /// <summary>
        /// Gets the scene game objects.
        /// </summary>
        public SceneGameObjectCollection SceneGameObjects
        {
            get
            {
                return sceneGameObejcts;
            }
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        public ItemCollection Items
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// Gets the characters.
        /// </summary>
        public CharacterCollection Characters
        {
            get
            {
                return characters;
            }
        }

        /// <summary>
        /// Gets the jonitconstraints.
        /// </summary>
        public ConstraintCollections Constraints
        {
            get
            {
                return constraints;
            }
        }

        /// <summary>
        /// Gets the locators.
        /// </summary>
        public LocatorsCollection Locators
        {
            get
            {
                return locators;
            }
        }

        /// <summary>
        /// Gets the scene entries.
        /// </summary>
        public SceneEntryCollection Entries
        {
            get
            {
                return entries;
            }
        }

        /// <summary>
        /// Gets the camera bookmarks.
        /// </summary>
        public CameraBookmarkCollection CameraBookmarks
        {
            get
            {
                return cameraBookmarks;
            }
        }

        /// <summary>
        /// Gets the variables defined in the scene.
        /// </summary>
        public VariableCollection Variables
        {
            get
            {
                return variables;
            }
        }

        /// <summary>
        /// Gets or sets the minigame form currently embedded into this scene.
        /// If no minigame is currently active, then null is returned.
        /// </summary>
        public BaseMiniGameForm MiniGameForm
        {
            get
            {
                return miniGameForm;
            }
            set
            {
                miniGameForm = value;
            }
        }

        BaseMiniGameForm miniGameForm;

        /// <summary>
        /// Gets the NPC characters behaviors defined in the scene.
        /// </summary>
        public CharacterBehaviorCollection CharacterBehaviors
        {
            get
            {
                return characterBehaviors;
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Scene"/> class.
        /// </summary>
        /// <param name="sceneId">The scene id.</param>
        public Scene(string sceneId)
        {
            this.id = sceneId;

            sceneGameObejcts = new SceneGameObjectCollection(this);
            items = new ItemCollection(this);

            characters = new CharacterCollection(this);

            constraints = new ConstraintCollections(this);

            entries = new SceneEntryCollection(this);

            locators = new LocatorsCollection(this);

            cameraBookmarks = new CameraBookmarkCollection(this);
        }

        private SceneMusicPlayer musicPlayer;

        GameStateManager gameStateManager;

        GameServices gameServices;

        /// <summary>
        /// Loads the scene from <see cref="GameScene"/> instance or from existing saved <see cref="SceneState"/>.
        /// </summary>
        /// <param name="gameStateManager">The current game state manager instance.</param>
        /// <param name="gameServices">The game services.</param>
        public virtual void Load(GameStateManager gameStateManager, GameServices gameServices)
        {
            // Load may run only once per instance; a second call throws instead of adding
            // duplicate entities to the collections.
            if (isLoaded)
            {
                throw new InvalidOperationException(
                    "This scene is already loaded.");
            }

            this.gameStateManager = gameStateManager;
            this.gameServices = gameServices;

            SceneState existingSceneState;
            // Try to use existing SceneState to load the state of the scene.
            if (!gameStateManager.GameWorldState.ScenesState.TryGetValue(id, out existingSceneState))
            {
                isFirstTime = true;

                GameSceneData sceneFileData = gameServices.GameEntityFactory.LoadSceneFileData(id);
                LoadFromSceneFile(sceneFileData);
            }
            else
            {
                isFirstTime = false;

                LoadFromSceneState(existingSceneState);
            }

            // The music player is created after the entities are loaded, and isLoaded is set last,
            // so Update and GetSaveState stay inert if loading throws.
            musicPlayer = new SceneMusicPlayer(this, gameServices.AudioServices);

            isLoaded = true;
        }

        /// <summary>
        /// Gets the serializable <see cref="SceneState"/> representing the current state of the <see cref="Scene"/>.
        /// </summary>
        /// <returns>The serializable <see cref="SceneState"/> representing the current state of the <see cref="Scene"/>.</returns>
        public virtual SceneState GetSaveState()
        {
            // Saving a scene that is only partly loaded would store incomplete entity lists, so it
            // is refused.
            if (!isLoaded)
            {
                throw new InvalidOperationException(
                    "This scene is not loaded completely so its state cannot be serialized.");
            }
            return new SceneState(this);
        }

        /// <summary>
        /// Returns a camera for the first scene object whose model has an animation with this id,
        /// or null when no object has it; callers must handle null.
        /// </summary>
        public virtual IBasicCamera GetCutSceneCamera(string cutSceneId)
        {
            // Cycle through all the scene objects to see if any of them has the specified animation.
            // We return the first camera we get from this.
            foreach (SceneGameObject sceneGameObject in sceneGameObejcts)
            {
                if (sceneGameObject.GraphicalObject.ModelSceneNode.Animations.ContainsKey(cutSceneId))
                {
                    return new CutSceneCamera(sceneGameObject.GraphicalObject.ModelSceneNode);
                }
            }

            return null;
        }

        /// <summary>
        /// Updates the scene.
        /// </summary>
        /// <param name="elapsedTime">The elapsed time since last update.</param>
        internal void Update(float elapsedTime)
        {

            // Until the scene is both loaded and enabled, Update does nothing, so disabled scenes
            // that stay in memory cost nothing per frame.
            if (!isLoaded || !enabled)
            {
                return;
            }

            variables.Update(elapsedTime);

            if (musicPlayer != null)
            {
                musicPlayer.Update(elapsedTime);
            }

            sceneGameObejcts.UpdateAllEntities(elapsedTime);

            items.UpdateAllEntities(elapsedTime);

            // The count is captured once, so characters added during this loop are not updated
            // until the next frame; removing one during the loop can push the index past the end.
            int charactersCount = characters.Count;
            for (int i = 0; i < charactersCount; i++)
            {
                characters[i].Update(elapsedTime);

                // Update also hand status logic.
                characters[i].ObjectInHandManager.Update(elapsedTime, gameStateManager);

                // Update also inventory items logic.
                characters[i].ObjectsInInventoryManager.Update(elapsedTime, gameStateManager);
            }
            // The collection-level update runs after each character's own update, hand logic and
            // inventory logic.
            characters.Update(elapsedTime);

            constraints.UpdateAllEntities(elapsedTime);

            OnUpdate(elapsedTime);
        }

        /// <summary>
        /// Updates the entity id of the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public void UpdateEntityId(GameEntity entity)
        {
            // Starting at -1 makes the first id 0 when no entity in the scene has an id. The new
            // id is one more than the highest id in any collection, e.g. ids 3, 7 and 5 give 8.
            // Locators and camera bookmarks are not scanned, and ids freed by removed entities are
            // never reused.
            int maxEntityId = -1;

            foreach (GameEntity temp in this.sceneGameObejcts)
            {
                if (temp.EntityId != null && temp.EntityId >= maxEntityId)
                {
                    maxEntityId = temp.EntityId.Value;
                }
            }

            foreach (GameEntity temp in this.characters)
            {
                if (temp.EntityId != null && temp.EntityId >= maxEntityId)
                {
                    maxEntityId = temp.EntityId.Value;
                }
            }

            foreach (GameEntity temp in this.Items)
            {
                if (temp.EntityId != null && temp.EntityId >= maxEntityId)
                {
                    maxEntityId = temp.EntityId.Value;
                }
            }

            foreach (GameEntity temp in this.entries)
            {
                if (temp.EntityId != null && temp.EntityId >= maxEntityId)
                {
                    maxEntityId = temp.EntityId.Value;
                }
            }

            foreach (GameEntity temp in this.constraints)
            {
                if (temp.EntityId != null && temp.EntityId >= maxEntityId)
                {
                    maxEntityId = temp.EntityId.Value;
                }
            }

            // The entity itself is not skipped; if it is already in a collection, its own id
            // counts toward the maximum.
            entity.EntityId = maxEntityId + 1;
        }

        /// <summary>
        /// Checks whether the player character is exiting to another scene.
        /// </summary>
        /// <param name="sceneExitingData">The scene exiting data to fill in.</param>
        /// <returns>
        /// Whether the player character is exiting to another scene or not.
        /// </returns>
        public virtual bool CheckForExiting(SceneExitingData sceneExitingData)
        {
            // Don't do anything unless the player character exists.
            if (characters.PlayerCharacter == null)
            {
                return false;
            }

            foreach (SceneEntry entry in entries)
            {
                // The first enabled entry the player is crossing wins; later matching entries are
                // not checked.
                if (entry.ThisEnabled && entry.IsExitingThroughThis(characters.PlayerCharacter))
                {
                    // Prepare the exiting data.
                    // This should also contain the entries used for the exiting.
                    sceneExitingData.UsedSceneEntryProperties = entry.SceneEntryProperties;

                    // This is the exiting character.
                    sceneExitingData.CharactersExitingTheScene.Clear();
                    sceneExitingData.CharactersExitingTheScene.Add(characters.PlayerCharacter);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Prepares the scene for exiting.
        /// </summary>
        /// <param name="sceneExitingData">The scene exiting data.</param>
        public virtual void PrepareForExiting(SceneExitingData sceneExitingData)
        {
            // Exiting characters are removed here so that the target scene's PrepareForEntering
            // can add the same instances.
            foreach (Character character in sceneExitingData.CharactersExitingTheScene)
            {
                characters.Remove(character);
            }
        }

        /// <summary>
        /// Prepares for entering the scene.
        /// </summary>
        /// <param name="sceneExitingData">The scene exiting data.</param>
        public virtual void PrepareForEntering(SceneExitingData sceneExitingData)
        {
            // Entering runs once per instance; further calls return early, even with different
            // exiting data.
            if (isPrepared)
            {
                return;
            }
            isPrepared = true;

            // Entering a scene again. this should be considered as a reset.
            variables.ResetLastSessionTime();

            // A null ExitingSceneId marks an entry that does not come from another scene, such as
            // starting a game, so no characters are moved in.
            if (sceneExitingData.ExitingSceneId == null)
            {
                return;
            }

            foreach (Character character in sceneExitingData.CharactersExitingTheScene)
            {
                // It is very important to reset the movement vector and velocity
                // of the incoming character so it doesn't enter the scene
                // keeping it with previous scene movement.
                character.PhysicalCharacter.RigidBody.LinearVelocity = Vector3.Zero;
                character.PhysicalCharacter.RigidBody.AngularVelocity = Vector3.Zero;
                character.PhysicalCharacter.MovementVector = Vector3.Zero;
                // The incoming character gets a new id that is unique in this scene, because its
                // old id may clash with ids loaded here.
                UpdateEntityId(character);

                characters.Add(character);

                character.AnimationManager.Reset();
            }

            {
                {
                    // An ExitSceneEnteranceId of -1 means no target entrance, so the player keeps
                    // its current transform. Otherwise the entrance is looked up by its number as
                    // a string key.
                    if (characters.PlayerCharacter != null && sceneExitingData.UsedSceneEntryProperties.ExitSceneEnteranceId != -1)
                    {
                        SceneEntry entryToEnterBy = entries[sceneExitingData.UsedSceneEntryProperties.ExitSceneEnteranceId.ToString()];
                        SceneEntryNode entryProperties = entryToEnterBy.SceneEntryProperties;
                        characters.PlayerCharacter.WorldTransformation = GetCharacterEnteringTransformation(entryProperties, this.Characters.PlayerCharacter);
                    }
                }
            }
        }

        protected Matrix GetCharacterEnteringTransformation(SceneEntryNode entry, Character character)
        {
            // Scene objects are turned on for a moment so the ray cast below can hit this scene's
            // geometry while the scene is disabled; their state is turned back off after the cast.
            if (!enabled)
            {
                foreach (var sceneGameObject in sceneGameObejcts)
                {
                    sceneGameObject.OwnerEnabled = true;
                }
            }

            // This turns the entry direction into a yaw about Y. The quarter turn lines up the
            // character's facing with it; e.g. direction (0,0,1) gives -π/2 + π/2 = 0.
            float angleAboutYAxis = -(float)Math.Atan2(entry.Direction.Z, entry.Direction.X) + (float)Math.PI / 2f;

            // The character is placed half the entry's horizontal diagonal plus one character
            // width along the entry direction. E.g. extents (2,?,2) give a diagonal of about 2.83,
            // so with width 0.5 the offset is about 1.91.
            float entrySize = new Vector2(entry.Extents.X, entry.Extents.Z).Length();
            float characterWidth = characters.PlayerCharacter.CharacterProperties.PhysicalProperties.Width;

            // Calculate the minimum move forward distance to fit the character in between this entry.
            //move the origin point.
            Vector3 moveOriginPoint = entry.Position + (entry.Direction * ((entrySize / 2f) + characterWidth));

            // Use ray casting to calc the height of the character in this position.
            Vector3 rayStart = moveOriginPoint + new Vector3(0, entry.Extents.Y / 2f, 0);
            // The ray spans the entry's full height, centred on the placement point. If it hits
            // nothing, the point keeps the entry's own height.
            Vector3 rayEnd = moveOriginPoint - new Vector3(0, entry.Extents.Y / 2f, 0);
            RayCastResult result = GameServices.PhysicsServices.World.GetRayCastResult(new LimitedRay(rayStart, rayEnd), new List<SyroZo.Physics.RigidBody>());
            if (result != null)
            {
                moveOriginPoint = result.Position;
            }


            // Rotation comes first and translation second, so the character turns in place and
            // then moves to the entry point.
            Matrix transform = Matrix.CreateRotationY(angleAboutYAxis) * Matrix.CreateTranslation(moveOriginPoint);

            if (!enabled)
            {
                foreach (var sceneGameObject in sceneGameObejcts)
                {
                    sceneGameObject.OwnerEnabled = false;
                }
            }

            return transform;
        }

        protected GameStateManager GameStateManager
        {
            get
            {
                return gameStateManager;
            }
        }

        protected GameServices GameServices
        {
            get
            {
                return gameServices;
            }
        }

        protected virtual void OnEnabledChanged()
        {
        }

        protected virtual void OnUpdate(float elapsedTime)
        {
        }

        protected virtual void OnLoadFromSceneFile(GameSceneData sceneFileData)
        {
        }

        protected virtual void OnLoadFromSceneState(SceneState sceneState)
        {
        }

        private void LoadFromSceneFile(GameSceneData sceneFileData)
        {
            generalProperties = new SceneProperties(sceneFileData);
            generalProperties.ApplyGraphicalProperties(gameServices.GraphicsServices.SceneManager);

            foreach (BaseNode baseNode in sceneFileData.Nodes)
            {
                if (baseNode is LocatorNode)
                {
                    locators.Add(new Locator((LocatorNode)baseNode));
                }
                else if (baseNode is GameObjectNodeData)
                {
                    GameObjectNodeData nodeAsGameObject = (GameObjectNodeData)baseNode;

                    if (nodeAsGameObject.GameObjectData.IsCharacter)
                    {
                        Character character = gameServices.GameEntityFactory.CreateCharacter(nodeAsGameObject.GameObjectData);
                        // In the scene file, the node id becomes the entity id, so later ids from
                        // UpdateEntityId follow on from the file's ids.
                        character.EntityId = ((SceneObjectNode)baseNode).Id;
                        character.WorldTransformation = baseNode.Transformation;
                        characters.Add(character);
                    }
                    else if (nodeAsGameObject.GameObjectData.ItemProperties.Id.ToUpper().StartsWith("SCENE"))
                    {
                        SceneGameObject sceneObject = gameServices.GameEntityFactory.CreateSceneGameObject(nodeAsGameObject.GameObjectData);
                        sceneObject.EntityId = ((SceneObjectNode)baseNode).Id;
                        sceneObject.WorldTransformation = baseNode.Transformation;
                        sceneGameObejcts.Add(sceneObject);

                        // Apply cut scene pose   
                        IAnimationController existingcontroller = null;
                        // Every bone is set to the controller of the last cut scene played, so
                        // scene props show the pose that cut scene left them in.
                        if (sceneObject.GraphicalObject.ModelSceneNode.AnimationControllers.TryGetValue(lastCutSceneAnimationPlayed, out existingcontroller))
                        {
                            foreach (BonePose bonePose in sceneObject.GraphicalObject.ModelSceneNode.BonePoses)
                            {
                                bonePose.CurrentController = existingcontroller;
                            }
                        }
                    }
                    else
                    {
                        Item item = gameServices.GameEntityFactory.CreateItem(nodeAsGameObject.GameObjectData);
                        item.EntityId = ((SceneObjectNode)baseNode).Id;
                        item.WorldTransformation = baseNode.Transformation;
                        items.Add(item);
                    }
                }
                else
                {
                    // Any node type other than locator or game object stops loading rather than
                    // being skipped without notice.
                    throw new ApplicationException("Unexpected scene node type: " + baseNode.GetType());
                }

            }

            foreach (SceneEntryNode temp in sceneFileData.SceneEntries)
            {
                entries.Add(new SceneEntry(temp));
            }

            foreach (ConstraintNode constraintNode in sceneFileData.Constraints)
            {
                if (constraintNode is SimpleConstraintNode)
                {
                    constraints.Add(new SimpleConstraint((SimpleConstraintNode)constraintNode, this));
                }
                else if (constraintNode is RopeConstraintNodeData)
                {
                    constraints.Add(new RopeConstraint((RopeConstraintNodeData)constraintNode, this, gameServices));
                }
                else
                {
                    throw new ApplicationException("Unexpected constraint type: " + constraintNode.GetType());
                }
            }

            foreach (CameraBookmarkNode temp in sceneFileData.CameraBookmarks)
            {
                cameraBookmarks.Add(new CameraBookmark(temp));
            }

            foreach (CharacterBehaviorNode temp in sceneFileData.CharacterBehaviors)
            {
                characterBehaviors.Add(temp);
            }

            OnLoadFromSceneFile(sceneFileData);
        }

        private void LoadFromSceneState(SceneState sceneState)
        {
            generalProperties = sceneState.GeneralProperties;
            generalProperties.ApplyGraphicalProperties(gameServices.GraphicsServices.SceneManager);

            // This must be set before the scene objects are rebuilt below, because their cut-scene
            // pose is chosen by this value.
            lastCutSceneAnimationPlayed = sceneState.LastCutSceneAnimationPlayed;

            foreach (SaveDataNode node in sceneState.SceneGameObjectsState)
            {
                string rigidObjectId = node.Name;
                SceneGameObject sceneObject = gameServices.GameEntityFactory.CreateSceneGameObject(rigidObjectId);
                sceneObject.LoadFromSavedData(node);

                sceneGameObejcts.Add(sceneObject);

                // Apply cut scene pose   
                IAnimationController existingcontroller = null;
                if (sceneObject.GraphicalObject.ModelSceneNode.AnimationControllers.TryGetValue(lastCutSceneAnimationPlayed, out existingcontroller))
                {
                    foreach (BonePose bonePose in sceneObject.GraphicalObject.ModelSceneNode.BonePoses)
                    {
                        bonePose.CurrentController = existingcontroller;
                    }
                }
            }

            foreach (SaveDataNode node in sceneState.ItemsState)
            {
                string itemId = node.Name;
                Item item = gameServices.GameEntityFactory.CreateItem(itemId);
                item.LoadFromSavedData(node);

                items.Add(item);
            }

            foreach (SaveDataNode node in sceneState.CharactersState)
            {
                string characterId = node.Name;
                Character character = gameServices.GameEntityFactory.CreateCharacter(characterId);
                character.LoadFromSavedData(node);

                characters.Add(character);
            }

            foreach (SaveDataNode node in sceneState.ConstraintsState)
            {
                PhysicalConstraint constraint = PhysicalConstraint.CreateFromSaveData(node, this, gameServices);
                constraints.Add(constraint);
            }

            foreach (SaveDataNode node in sceneState.EntriesState)
            {
                SceneEntry scenarioEntry = new SceneEntry(node);
                entries.Add(scenarioEntry);
            }

            foreach (SaveDataNode node in sceneState.CameraBookmarksState)
            {
                CameraBookmark cameraStop = new CameraBookmark(node);
                cameraBookmarks.Add(cameraStop);
            }

            {
                // Update locators nodes.
                GameSceneData sceneFileData = gameServices.GameEntityFactory.LoadSceneFileData(id);

                foreach (CharacterBehaviorNode temp in sceneFileData.CharacterBehaviors)
                {
                    characterBehaviors.Add(temp);
                }

                // The foreach casts every node to SceneObjectNode, so a node of any other type in
                // the file throws InvalidCastException here.
                foreach (SceneObjectNode baseNode in sceneFileData.Nodes)
                {
                    if (baseNode is LocatorNode)
                    {
                        Locator locatorNode = new Locator((LocatorNode)baseNode);
                        locators.Add(locatorNode);
                    }
                }

                // The saved variables are cloned, so running this scene does not change the stored
                // SceneState.
                variables = sceneState.Variables.Clone();

                OnLoadFromSceneState(sceneState);
            }
        }

        private void AttachDetachObjects()
        {
            if (enabled)
            {
                // Graphical properties are applied again on enable because another scene may have
                // changed the scene manager since.
                generalProperties.ApplyGraphicalProperties(gameServices.GraphicsServices.SceneManager);
            }

            foreach (SceneGameObject sceneObject in sceneGameObejcts)
            {
                sceneObject.OwnerEnabled = enabled;
            }

            foreach (Item item in items)
            {
                item.OwnerEnabled = enabled;
            }

            foreach (Character character in characters)
            {
                character.OwnerEnabled = enabled;
            }

            foreach (PhysicalConstraint constraint in constraints)
            {
                constraint.OwnerEnabled = enabled;
            }

            foreach (Locator locatorNode in locators)
            {
                locatorNode.OwnerEnabled = enabled;
            }

            foreach (SceneEntry temp in entries)
            {
                temp.OwnerEnabled = enabled;
            }
        }
    }

}
