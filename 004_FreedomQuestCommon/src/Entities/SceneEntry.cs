using System;
using System.Collections.Generic;
using System.Linq;
using Tools.GameTypes.GameScenes.Nodes;
using SyroZo.Physics.CollisionShapes;
using SyroZo.Physics;
using SyroZo.Physics.CollisionAlgorithms;
using Microsoft.Xna.Framework;
using SyroZo.Physics.ContactGeneration;
using FreedomQuest.Common.Characters;
using SyroZo.Physics.PhysicalCharacters;
using FreedomQuest.Common.SaveLoad;
using System.Globalization;
using FreedomQuest.Common.Logic;

namespace FreedomQuest.Common.Entities
{
    /// <summary>
    /// An exit zone in a scene: a box at the entry position that tells when a character leaves
    /// through it toward another scene and entrance.
    /// </summary>
    public class SceneEntry : GameEntity
    {
        #region Constants
        /// <summary>
        /// The Scene entry properties Id name in the save data.
        /// </summary>
        const string IdName = "EntryId";

        /// <summary>
        /// The Scene entry properties Direction name in the save data.
        /// </summary>
        const string DirectionName = "Direction";

        /// <summary>
        /// The Scene entry properties ExitSceneId name in the save data.
        /// </summary>
        const string ExitSceneIdName = "ExitSceneId";

        /// <summary>
        /// The Scene entry properties ExitSceneEnteranceId name in the save data.
        /// </summary>
        const string ExitSceneEnteranceIdName = "ExitSceneEnteranceId";

        /// <summary>
        /// The Scene entry properties extents name in the save data.
        /// </summary>
        const string ExtentsName = "Extents";

        /// <summary>
        /// The Scene entry properties PlayerEvadeFactor name in the save data.
        /// </summary>
        const string PlayerEvadeFactorName = "PlayerEvadeFactor";

        /// <summary>
        /// The Scene entry properties position name in the save data.
        /// </summary>
        const string PositionName = "Position";
        #endregion

        #region Construction
        /// <summary>
        /// Creates a new instance of a scene entry given its properties.
        /// </summary>
        /// <param name="sceneEntryProperties"></param>
        public SceneEntry(SceneEntryNode sceneEntryProperties)
        {
            this.EntityId = sceneEntryProperties.Id;
            this.sceneEntryProperties = sceneEntryProperties;
            CheckForCharacterFacing = true;
            Initialize();
        }

        /// <summary>
        /// Creates a new object out of the given save data.
        /// </summary>
        /// <param name="saveData"></param>
        public SceneEntry(SaveDataNode saveData)
        {
            // EntityId must be restored by the base load before the Id fallback in
            // LoadFromSavedData reads it.
            LoadFromSavedData(saveData);
        }
        #endregion

        /// <summary>
        /// Gets or sets whether to check if the character has to be facing the entry point when performing the exit test.
        /// </summary>
        public bool CheckForCharacterFacing
        {
            get;
            set;
        }

        /// <summary>
        /// Determines if the given character is exiting from the scene through this entrance.
        /// </summary>
        /// <param name="character"></param>
        /// <returns></returns>
        public bool IsExitingThroughThis(Character character)
        {
            // Picked-up objects with physics off are carried, so they cannot leave on their own.
            if (character is IPickableObject && (character as IPickableObject).PhysicsMode == PhysicsModes.Off)
                return false;

            // An entry with no target scene, or with entrance id -1, is only an arrival point and
            // never an exit.
            if (string.IsNullOrEmpty(sceneEntryProperties.ExitSceneId) || sceneEntryProperties.ExitSceneEnteranceId == -1)
                return false;

            if (character.GameplayProperties.IsDead)
                return false;

            Vector3 velocity;

            if (CheckForCharacterFacing)
            {
                // We need to check that the player is currently heading towards the exit, in essence "Facing that way".
                velocity = character.PhysicalCharacter.RigidBody.LinearVelocity;
                // A character standing still is never treated as exiting, because a zero vector
                // cannot be normalized.
                if (velocity.Length() <= float.Epsilon)
                    return false;

                velocity.Normalize();
                // Direction points into the scene, so only motion against it (dot < 0) counts. For
                // example, velocity (0,0,-1) with direction (0,0,1) gives -1, which counts as
                // exiting.
                if (Vector3.Dot(velocity, sceneEntryProperties.Direction) >= 0)
                    return false;
            }

            (character.PhysicalCharacter.RigidBody.CollisionShape as CharacterCollisionShape).ActLikeCompoundShape = true;
            // The contact list is shared with collisionInfo, so it must be emptied before each
            // test or old contacts would make the result true.
            contacts.Clear();

            CollisionParticipant characterCollisionParticipant = new CollisionParticipant(character.PhysicalCharacter.RigidBody);

            // The compound flag is set just before this call and cleared right after it, so other
            // collision code sees the shape in its normal mode.
            this.collisionAlgorithm.Collide(characterCollisionParticipant, this.collisionParticipant, this.collisionInfo);

            (character.PhysicalCharacter.RigidBody.CollisionShape as CharacterCollisionShape).ActLikeCompoundShape = false;
            if (contacts.Count == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Gets the scene entry node properties.
        /// </summary>
        public SceneEntryNode SceneEntryProperties
        {
            get
            {
                return sceneEntryProperties;
            }
        }

        /// <summary>
        /// Creates a structure that will completly represent the current object.
        /// </summary>
        public override SaveDataNode GetSaveData()
        {
            SaveDataNode returnedValue = base.GetSaveData();

            // The invariant culture keeps numbers readable across console locales, and the same
            // culture is used when parsing on load.
            returnedValue.Attributes[IdName] = sceneEntryProperties.Id.ToString(CultureInfo.InvariantCulture);
            returnedValue.Attributes[DirectionName] = SerializationHelper.ConvertToString(sceneEntryProperties.Direction);
            returnedValue.Attributes[ExitSceneIdName] = sceneEntryProperties.ExitSceneId;
            returnedValue.Attributes[ExitSceneEnteranceIdName] = sceneEntryProperties.ExitSceneEnteranceId.ToString(CultureInfo.InvariantCulture);
            returnedValue.Attributes[ExtentsName] = SerializationHelper.ConvertToString(sceneEntryProperties.Extents);
            returnedValue.Attributes[PlayerEvadeFactorName] = sceneEntryProperties.PlayerEvadeFactor.ToString(CultureInfo.InvariantCulture);
            returnedValue.Attributes[PositionName] = SerializationHelper.ConvertToString(sceneEntryProperties.Position);

            return returnedValue;
        }

        /// <summary>
        /// Loads our data from the given save data.
        /// </summary>
        /// <param name="saveData"></param>
        public override void LoadFromSavedData(SaveDataNode saveData)
        {
            base.LoadFromSavedData(saveData);

            this.sceneEntryProperties = new SceneEntryNode();

            // Older saves may lack the Id attribute, so the Id falls back to the entity id. Every
            // other attribute is required, and a missing one throws KeyNotFoundException.
            if (saveData.Attributes.ContainsKey(IdName))
                this.sceneEntryProperties.Id = int.Parse(saveData.Attributes[IdName], CultureInfo.InvariantCulture);
            else
                this.sceneEntryProperties.Id = this.EntityId.Value;

            sceneEntryProperties.Direction = SerializationHelper.ParseVector3(saveData.Attributes[DirectionName]);
            sceneEntryProperties.ExitSceneId = saveData.Attributes[ExitSceneIdName];
            sceneEntryProperties.ExitSceneEnteranceId = int.Parse(saveData.Attributes[ExitSceneEnteranceIdName], CultureInfo.InvariantCulture);
            sceneEntryProperties.Extents = SerializationHelper.ParseVector3(saveData.Attributes[ExtentsName]);
            sceneEntryProperties.PlayerEvadeFactor = float.Parse(saveData.Attributes[PlayerEvadeFactorName], CultureInfo.InvariantCulture);
            sceneEntryProperties.Position = SerializationHelper.ParseVector3(saveData.Attributes[PositionName]);

            // The collision box is rebuilt from the loaded extents and position, so it must run
            // after all properties are set.
            Initialize();
        }
        #region Initialization
        /// <summary>
        /// Sets up the collision structures used for the exit test.
        /// </summary>
        void Initialize()
        {
            // The box shape takes half-extents, so Extents (2,4,2) gives a box reaching 1 unit
            // each way in X and Z and 2 units each way in Y.
            this.collisionShape = new BoxCollisionShape(sceneEntryProperties.Extents / 2);
            this.collisionAlgorithm = new CompoundCollisionAlgorithm();

            SimpleNarrowPhase collisionDispatcher = new SimpleNarrowPhase();
            collisionDispatcher.SetCollisionAlgorithm(CollisionShapeId.Sphere, CollisionShapeId.Cubid, new SphereBoxCollisionAlgorithm(), true);
            // Character-versus-box pairs go through the compound algorithm, which splits the
            // character shape into parts, such as a sphere-box test.
            collisionDispatcher.SetCollisionAlgorithm(CollisionShapeId.Character, CollisionShapeId.Cubid, this.collisionAlgorithm, true);
            this.collisionInfo = new CollisionInfo(collisionDispatcher, contacts);

            // The origin of the box collision shape is on the botton of it.
            this.collisionParticipant = new CollisionParticipant(null, collisionShape, Matrix.CreateTranslation(sceneEntryProperties.Position + new Vector3(0, this.sceneEntryProperties.Extents.Y / 2, 0)));
        }
        #endregion

        #region Data Members
        /// <summary>
        /// Contains the nodes representing this entrance properties.
        /// </summary>
        SceneEntryNode sceneEntryProperties;

        /// <summary>
        /// Contains the collision info used to perform the narrow phase stage of the algorithm.
        /// </summary>
        SyroZo.Physics.CollisionAlgorithms.CollisionInfo collisionInfo;

        /// <summary>
        /// Contains the collision shape used to perform the algorithm
        /// </summary>
        SyroZo.Physics.CollisionShapes.BoxCollisionShape collisionShape;
        
        /// <summary>
        /// Contains the collision algorithm used to check for iuntersections between the player and the entry's box shape.
        /// </summary>
        SyroZo.Physics.CollisionAlgorithms.ICollisionAlgorithm collisionAlgorithm;

        /// <summary>
        /// Represents us as a participant on that algorithm.
        /// </summary>
        SyroZo.Physics.CollisionAlgorithms.CollisionParticipant collisionParticipant;

        /// <summary>
        /// This list is shared with collisionInfo, which writes contacts into it during Collide.
        /// </summary>
        List<Contact> contacts = new List<Contact>();
        #endregion
    }
}
