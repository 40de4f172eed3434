/*
 * Wraps a cut-scene model scene node behind the IBasicCamera interface. The constructor stores the
 * node as given, with no null check. Each of the four camera properties (field of view, position,
 * target and up vector) throws an exception when read.
 */
using System;

using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework;
using SyroZo.SceneManagement.RenderableNodes;

namespace FreedomQuest.Common.CameraDirecting
{
    public class CutSceneCamera : IBasicCamera
    {
        #region Constants

        private const string cameraPostionBoneName = "CameraPosition";
        private const string cameraTargetBoneName = "CameraTarget";
        #endregion

        #region Fields

        private ModelSceneNode cutSceneModel;
        #endregion

        #region Construction and Initialization

        public CutSceneCamera(ModelSceneNode cutSceneModel)
        {
            this.cutSceneModel = cutSceneModel;
        }

        #endregion

        #region IBasicCamera Members

        /// <summary>
        /// Any read of this or the three properties below throws, so callers must not query this
        /// camera for values.
        /// </summary>
        public float FieldOfView
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public Microsoft.Xna.Framework.Vector3 Position
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public Microsoft.Xna.Framework.Vector3 Target
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public Microsoft.Xna.Framework.Vector3 UpVector
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }
        #endregion
    }
}
