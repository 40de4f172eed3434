/*
 * Holds a fixed camera pose (position, look target, up vector and field of view) as a game entity
 * that can be used wherever an IBasicCamera is accepted. Its values come from one of two sources:
 * a scene node when the scene is built, or a SaveDataNode when a saved game is restored.
 * GetSaveData writes back exactly the attributes that LoadFromSavedData reads. Nothing changes the
 * pose after construction, since the camera properties only expose getters.
 */
#region Using Statements
using System.Globalization;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Common.Services;
using SyroZo.SceneManagement;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using Tools.GameTypes.GameScenes.Nodes;
using SceneCameraBookmarkNode = Tools.GameTypes.GameScenes.Nodes.CameraBookmarkNode;
using SceneSceneObjectNode = Tools.GameTypes.GameScenes.Nodes.SceneObjectNode;
#endregion

namespace FreedomQuest.Common.Entities
{
    /// <summary>
    /// A basic bookmark which stores all the information necessary for a camera <see cref="GameEntity"/>.
    /// </summary>
    public class CameraBookmark : GameEntity, IBasicCamera
    {
        #region Fields

        /// <summary>
        /// Set only by the two constructors, directly or through LoadFromSavedData; the class has
        /// no setters, so a bookmark's pose stays fixed for its lifetime.
        /// </summary>
        private string name;
        private Vector3 position;
        private Vector3 target;
        private Vector3 upVector;
        private float fieldOfView;

        #endregion

        #region Save Constants

        /// <summary>
        /// Attribute keys shared by GetSaveData and LoadFromSavedData; renaming one breaks loading
        /// of data written with the old key.
        /// </summary>
        private const string positionName = "Position";
        private const string targetName = "Target";
        private const string upVectorName = "UpVector";
        private const string fieldOfViewName = "FieldOfView";

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs this <see cref="CameraBookmark"/> <see cref="GameEntity"/> from the given <see cref="SceneCameraBookmarkNode"/> data.
        /// </summary>
        /// <param name="cameraBookmarkProperties">The <see cref="SceneCameraBookmarkNode"/> properties of this camera bookmark.</param>
        internal CameraBookmark(SceneCameraBookmarkNode cameraBookmarkProperties)
        {
            EntityId = cameraBookmarkProperties.Id;
            name = cameraBookmarkProperties.Name;
            position = cameraBookmarkProperties.Position;
            target = cameraBookmarkProperties.Target;
            upVector = cameraBookmarkProperties.UpVector;
            fieldOfView = cameraBookmarkProperties.FieldOfView;
        }

        /// <summary>
        /// Constructs this <see cref="CameraBookmark"/> <see cref="GameEntity"/> from the given <see cref="SaveDataNode"/>.
        /// </summary>
        /// <param name="saveData">The <see cref="SaveDataNode"/> which holds the save data for this object.</param>
        internal CameraBookmark(SaveDataNode saveData)
        {
            // Everything, including the GameEntity state handled by the base implementation, is
            // filled through the same method used to reload an existing entity, so both paths read
            // the data identically.
            LoadFromSavedData(saveData);
        }

        #endregion

        #region GameEntity Implementation

        /// <inheritdoc/>
        public override SaveDataNode GetSaveData()
        {
            // The base node carries the GameEntity part of the state; the bookmark adds its name
            // to the node itself and its pose as string attributes.
            var data = base.GetSaveData();
            data.Name = name;

            data.Attributes[positionName] = SerializationHelper.ConvertToString(position);
            data.Attributes[targetName] = SerializationHelper.ConvertToString(target);
            data.Attributes[upVectorName] = SerializationHelper.ConvertToString(upVector);
            // Invariant culture keeps the decimal separator fixed, so a value saved under one
            // locale still parses under another; LoadFromSavedData reads it back with the same
            // culture.
            data.Attributes[fieldOfViewName] = fieldOfView.ToString(CultureInfo.InvariantCulture);

            return data;
        }

        /// <inheritdoc/>
        public override void LoadFromSavedData(SaveDataNode saveData)
        {
            // Base state is restored first, then the bookmark's own fields. The name comes from
            // the node's Name rather than from an attribute, mirroring GetSaveData.
            base.LoadFromSavedData(saveData);
            name = saveData.Name;

            position = SerializationHelper.ParseVector3(saveData.Attributes[positionName]);
            target = SerializationHelper.ParseVector3(saveData.Attributes[targetName]);
            upVector = SerializationHelper.ParseVector3(saveData.Attributes[upVectorName]);
            // float.Parse throws a FormatException if the stored text is not a number, so
            // malformed save data fails here rather than yielding a default field of view.
            fieldOfView = float.Parse(saveData.Attributes[fieldOfViewName], CultureInfo.InvariantCulture);
        }

        #endregion

        #region IBasicCamera Implementation

        /// <inheritdoc/>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <inheritdoc/>
        public Vector3 Position
        {
            get
            {
                return position;
            }
        }

        /// <inheritdoc/>
        public Vector3 Target
        {
            get
            {
                return target;
            }
        }

        /// <inheritdoc/>
        public Vector3 UpVector
        {
            get
            {
                return upVector;
            }
        }

        /// <inheritdoc/>
        public float FieldOfView
        {
            get
            {
                return fieldOfView;
            }
        }

        #endregion
    }
}
