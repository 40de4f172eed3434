/*
 * Shared base for the episode's scenes. On entry it applies bloom preset 0 and spawns a pickup
 * object for each still-locked artwork that has a locator with the same ID in this scene. Each
 * update it unlocks any artwork whose pickup the player's body overlaps. It also gives derived
 * scenes helpers for finding Vee, wrapping physical objects as ray occluders, spawning beetles and
 * resetting them, swapping items, and setting dialog usage counts. The beetle helpers share two
 * lists that are paired by index, so InitializeBeetles must run before UpdateBeetles.
 */
using System;
using System.Collections.Generic;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.Physics;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Unlockables;
using FreedomQuest.Episode101.Items;
using FreedomQuest.Episode101.UI;
using Microsoft.Xna.Framework;
using SyroZo.Physics;
using SyroZo.Physics.RayCasting;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.PostEffects;
using SyroZo.UI;
namespace FreedomQuest.Episode101.Scenes
{
    abstract class BaseScene : FreedomQuest.Common.Scenes.Scene
    {
        protected BaseScene(string sceneId) : base(sceneId) { }

        /// <summary>
        /// Goes through the characters in order and checks each one in three places: the character
        /// itself, the object in its hand, then its inventory. The first match is returned, or null
        /// if none is found. So if the player holds Vee, the result comes from the player's hand,
        /// even when another character later in the list is Vee.
        /// </summary>
        protected FreedomQuest.Episode101.Characters.Vee Vee
        {
            get 
            {
                foreach (Common.Characters.Character character in this.Characters)
                {
                    if (character is FreedomQuest.Episode101.Characters.Vee)
                    {
                        return character as FreedomQuest.Episode101.Characters.Vee;
                    }

                    // for the case where Vee has to be located in the hand of the player
                    if (character.GameplayProperties.ObjectInHand is FreedomQuest.Episode101.Characters.Vee)
                    {
                        return character.GameplayProperties.ObjectInHand as FreedomQuest.Episode101.Characters.Vee;
                    }
                    
                    // The inventory is checked before moving on to the next character, so a Vee
                    // carried by an earlier character wins over a later one.
                    foreach (var gameObejct in character.GameplayProperties.ObjectsInInventory)
                    {
                        if (gameObejct is FreedomQuest.Episode101.Characters.Vee)
                        {
                            return gameObejct as FreedomQuest.Episode101.Characters.Vee;
                        }
                    }
                }

                return null;
            }
        }
        /// <summary>
        /// Base preparation runs first, then bloom preset 0, then the artwork pickups. A derived
        /// scene that reads the renderer settings after calling this method therefore gets preset
        /// 0.
        /// </summary>
        public override void PrepareForEntering(SceneExitingData sceneExitingData)
        {
            base.PrepareForEntering(sceneExitingData);
            this.GameServices.GraphicsServices.SceneManager.RenderServices.PostEffectRenderer.Settings = BloomSettings.PresetSettings[0];
            InitializeArtworks();
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // Runs after the base update, so the unlock test sees positions that are already
            // updated for this frame.
            CheckForArtworkUnlocks();
        }

        /// <summary>
        /// Builds one occluder per argument from its rigid body's collision shape, keeping argument
        /// order; with no arguments the list is empty. The result is meant for InitializeBeetles'
        /// groundObject parameter.
        /// </summary>
        protected static IEnumerable<IRayOccluder> GetRayOccluders(params Common.Entities.PhysicalGameObject[] gameObjects)
        {
            List<IRayOccluder> rayOccluers = new List<IRayOccluder>();

            for (int i = 0; i < gameObjects.Length; i++)
            {
                rayOccluers.Add(new CollisionShapeRayOccluder(gameObjects[i].RigidBody.CollisionShape, gameObjects[i]));
            }

            return rayOccluers;
        }

        #region Beetle Initialization

        const string beetleId = "Beetle";

        /// <summary>
        /// Start transforms, in locator order; UpdateBeetles reads entry i for beetles[i].
        /// </summary>
        List<Microsoft.Xna.Framework.Matrix> beetlePositions = new List<Microsoft.Xna.Framework.Matrix>();
        List<Beetle> beetles = new List<Beetle>();

        /// <summary>
        /// Locator names are matched case-insensitively by upper-casing them and searching for the
        /// substring "BEETLE". On the first visit one beetle item is created per matching locator.
        /// On later visits the beetles are found by id among the scene's items and only get the new
        /// ground. Both lists are appended to and never cleared.
        /// </summary>
        protected void InitializeBeetles(IEnumerable<IRayOccluder> groundObject)
        {
            foreach (var locator in this.Locators)
            {
                if (locator.Name.ToUpper().Contains("BEETLE"))
                {
                    this.beetlePositions.Add(locator.WorldTransformation);
                }
            }

            if (this.IsFirstTime)
            {
                foreach (var position in this.beetlePositions)
                {
                    Beetle beetle = this.GameServices.GameEntityFactory.CreateItem(beetleId) as Beetle;
                    beetle.GroundObject = groundObject;
                    beetle.WorldTransformation = position;
                    beetle.ThisEnabled = true;
                    this.Items.Add(beetle);
                    this.beetles.Add(beetle);
                }               
            }
            else
            {
                // The index pairing used in UpdateBeetles depends on Items yielding beetles in the
                // same order as their locators.
                foreach (var item in this.Items)
                {
                    if (item.ItemProperties.Id == beetleId)
                    {
                        Beetle beetle = item as Beetle;
                        beetle.GroundObject = groundObject;
                        this.beetles.Add(beetle);
                    }
                }
            }
        }

        /// <summary>
        /// When a beetle's Move returns false, it is put back at its own start transform. For
        /// example, if the second beetle cannot move, it goes to beetlePositions[1].
        /// </summary>
        protected void UpdateBeetles(float elapsedTime)
        {
            int i = 0;
            foreach (var beetle in this.beetles)
            {
                if (!beetle.Move(elapsedTime))
                {
                    beetle.WorldTransformation = this.beetlePositions[i];
                }
                i++;
            }
        }
        #endregion

        #region Item Replacement

        /// <summary>
        /// Only the world transform carries over to the new item. The old item is disabled before
        /// the two are swapped in the scene's item collection.
        /// </summary>
        protected void ReplaceItem(string oldItemId, string newItemId)
        {
            Item oldItem = this.Items[oldItemId];

            Item newItem = this.GameServices.GameEntityFactory.CreateItem(newItemId);
            newItem.WorldTransformation = oldItem.WorldTransformation;

            oldItem.ThisEnabled = false;
            newItem.ThisEnabled = true;
            this.Items.Remove(oldItem);
            this.Items.Add(newItem);
        }

        #endregion

        #region Dialog Option Enabling / Disabling

        /// <summary>
        /// Writes -1 to the story action's usage count, where DisableDialogOption writes 0. The id
        /// must name a DialogProperties action, because the cast result is used directly.
        /// </summary>
        protected void EnableDialogOption(string dialogId)
        {
            Tools.GameTypes.Story.StoryActions.DialogProperties dialog = 
                this.GameStateManager.GameWorldState.StoryState.StoryActions[dialogId] as 
                Tools.GameTypes.Story.StoryActions.DialogProperties;

            dialog.NumberOfUsageTimes = -1;
        }

        protected void DisableDialogOption(string dialogId)
        {
            Tools.GameTypes.Story.StoryActions.DialogProperties dialog =
                this.GameStateManager.GameWorldState.StoryState.StoryActions[dialogId] as
                Tools.GameTypes.Story.StoryActions.DialogProperties;

            dialog.NumberOfUsageTimes = 0;
        }

        #endregion

        #region Artwork Unlock Mechanics

        /// <summary>
        /// The pickup is treated as a sphere of this radius, both horizontally and vertically.
        /// </summary>
        const float artworkObjectRadius = 0.1f;
        
        /// <summary>
        /// Keyed by artwork ID and filled by InitializeArtworks; entries stay in it after they are
        /// unlocked.
        /// </summary>
        Dictionary<string, ArtworkObject> artworkParticles = new Dictionary<string, ArtworkObject>();

        /// <summary>
        /// Only locked artworks that have a locator of the same ID get a pickup. Assigning through
        /// the indexer replaces any earlier entry with that key.
        /// </summary>
        private void InitializeArtworks()
        {
            foreach (var artwork in this.GameServices.UnlockablesManager.Artworks)
            {
                if (!artwork.IsUnlocked)
                {
                    Common.Entities.Locator locator = this.Locators[artwork.ID];
                    if (locator != null)
                    {
                        ArtworkObject artworkObject = this.GameServices.GameEntityFactory.CreateItem("ArtworkObject") as ArtworkObject;
                        artworkObject.Artwork = artwork;
                        artworkObject.WorldTransformation = locator.WorldTransformation;
                        this.artworkParticles[artwork.ID] = artworkObject;
                        this.Items.Add(artworkObject);
                    }
                }
            }
        }

        /// <summary>
        /// Tests a vertical cylinder for the player against the pickup sphere. It needs horizontal
        /// distance below half the character width plus 0.1, and a vertical overlap between
        /// position.Y and position.Y + height. Example: width 0.6 gives a threshold of 0.4, so a
        /// pickup 0.35 away counts horizontally. But one at Y 2.0, with the player at Y 0 and
        /// height 1.8, fails because 1.9 is not below 1.8.
        /// </summary>
        private void CheckForArtworkUnlocks()
        {
            if (this.Characters.PlayerCharacter == null ||
                this.Characters.PlayerCharacter.GameplayProperties.IsDead)
            {
                return;
            }

            if (this.artworkParticles.Count == 0)
            {
                return;
            }

            Microsoft.Xna.Framework.Vector3 position = this.Characters.PlayerCharacter.PhysicalCharacter.RigidBody.Position;
            Microsoft.Xna.Framework.Vector3 positionWithoutY = position;
            positionWithoutY.Y = 0;
            float characterHeight = this.Characters.PlayerCharacter.PhysicalCharacter.CharacterHeight;
            float characterRadius = this.Characters.PlayerCharacter.PhysicalCharacter.CharacterWidth / 2f;
            foreach (var pair in this.artworkParticles)
            {
                // Artworks unlocked since the last frame are skipped here rather than removed from
                // the dictionary.
                if (!pair.Value.Artwork.IsUnlocked)
                {
                    Microsoft.Xna.Framework.Vector3 artworkPosition = pair.Value.WorldTransformation.Translation;
                    Microsoft.Xna.Framework.Vector3 artworkPositionWithoutY = artworkPosition;
                    artworkPositionWithoutY.Y = 0;

                    if ((Microsoft.Xna.Framework.Vector3.Distance(positionWithoutY, artworkPositionWithoutY) < (characterRadius + artworkObjectRadius)) &&
                        ((artworkPosition.Y + artworkObjectRadius) > position.Y) && ((artworkPosition.Y - artworkObjectRadius) < (position.Y + characterHeight)))
                    {
                        this.GameServices.UnlockablesManager.UnlockArtwork(pair.Key);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Called when the Enabled property changes.
        /// </summary>
        protected override void OnEnabledChanged()
        {
            // Only forwards to the base class.
            base.OnEnabledChanged();
        }
    }
}
