/*
 * Drives a camera from three bones of an animated model. Initialize looks up bones named
 * "Camera_Position", "Camera_Target" and, optionally, "Camera_Up", ignoring case. It wraps each in
 * a CameraHandle and adds it to the node's attached objects, and every handle caches the
 * translation of the combined transform written into it. Update copies those translations into the
 * camera's position, target and up vector and rescales the field of view to the primary camera's
 * aspect ratio. The IBasicCamera properties return only these copies, so they change only when
 * Update runs.
 */
using System;
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.Utilities.Core;
using SyroZo.SceneManagement;

using Microsoft.Xna.Framework;

namespace FreedomQuest.Common.CameraDirecting
{
    public class SceneCamera : IBasicCamera
    {
        #region fields
        /// <summary>
        /// Aspect ratio at which the field of view stays at π/4, 16/9 ≈ 1.778.
        /// </summary>
        private const float originalAspectRation = (float)16 / (float)9;

        private ModelSceneNode modelSceneNode;
        private Vector3 position;
        private Vector3 target;
        private Vector3 upVector;

        private CameraHandle cameraPositionHandle;
        private CameraHandle cameraTargetHandle;
        private CameraHandle cameraUpVectorHandle;

        private float fieldOfView = MathHelper.PiOver4;
        #endregion
        #region constructors
        public SceneCamera(ModelSceneNode modelSceneNode)
        {
            this.modelSceneNode = modelSceneNode;
            Initialize();
        }

        #endregion
        #region inherited members


        #region privates inner Types
        /// <summary>
        /// Attachable that follows a bone with an identity local transform, so no offset; each
        /// assignment of the combined transform also refreshes the cached Position.
        /// </summary>
        private class CameraHandle : IAttachable
        {
            #region fields
            private BonePose bone;
            private Vector3 position;
            private Matrix combinedTransform; 
            #endregion
            #region Constructors
            public CameraHandle(BonePose bone)
            {
                this.bone = bone;
            }
            #endregion
            #region inherited Members
            public Vector3 Position
            {
                get { return position; }
            }

            #endregion

            #region Implementation of IAttachable

            BonePose IAttachable.AttachedBone
            {
                get { return bone; }
            }

            Matrix IAttachable.CombinedTransform
            {
                get
                {
                    return combinedTransform;
                }
                set
                {
                    combinedTransform = value;
                    position = combinedTransform.Translation;
                }
            }

            Matrix IAttachable.LocalTransform
            {
                get { return Matrix.Identity; }
            }

            public bool IsAbsolute
            {
                get { return true; }
            }

            #endregion
        }

        #endregion

        #endregion

        public void Update(float elapsedTime)
        {
            position = cameraPositionHandle.Position;
            target = cameraTargetHandle.Position;
            if (cameraUpVectorHandle != null)
            {
                // Up is the unit direction from the position bone to the up bone; for example (0,
                // 2, 0) to (0, 3, 0) gives (0, 1, 0).
                upVector = Vector3.Normalize(cameraUpVectorHandle.Position - cameraPositionHandle.Position);
            }
            else
            {
                upVector = Vector3.Up;
            }

            Size cameraSize = modelSceneNode.SceneManager.PrimaryCamera.Resolution;
            float aspectRatio = (float)cameraSize.Width / (float)cameraSize.Height;
            // Keeps π/4 at 16:9 and narrows it on less wide screens: at 4:3 the aspect is 1.333,
            // 1.778 / 1.333 = 1.333, so the field of view becomes 0.785 / 1.333 ≈ 0.589 radians.
            fieldOfView = MathHelper.PiOver4 / (originalAspectRation / aspectRatio);
        }

        #region Implementation of IBasicCamera

        float IBasicCamera.FieldOfView
        {
            get { return fieldOfView; }
        }

        Vector3 IBasicCamera.Position
        {
            get { return position; }
        }

        Vector3 IBasicCamera.Target
        {
            get { return target; }
        }

        Vector3 IBasicCamera.UpVector
        {
            get { return upVector; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Every bone is checked, and a later bone with a matching name replaces an earlier one, so
        /// the last match wins; unnamed bones are skipped.
        /// </summary>
        private void Initialize()
        {
            BonePose cameraPositionBone = null;
            BonePose cameraTargetBone = null;
            BonePose cameraUpVectorBone = null;
            foreach (BonePose bone in modelSceneNode.BonePoses)
            {
                if (!string.IsNullOrEmpty(bone.Name) && string.Compare(bone.Name, "Camera_Position", true) == 0)
                {
                    cameraPositionBone = bone;
                }
                else if (!string.IsNullOrEmpty(bone.Name) && string.Compare(bone.Name, "Camera_Target", true) == 0)
                {
                    cameraTargetBone = bone;
                }
                else if (!string.IsNullOrEmpty(bone.Name) && string.Compare(bone.Name, "Camera_Up", true) == 0)
                {
                    cameraUpVectorBone = bone;
                }
            }

            // Position and target handles are always created; only the up handle is optional, and
            // Update falls back to Vector3.Up without it.
            cameraPositionHandle = new CameraHandle(cameraPositionBone);
            cameraTargetHandle = new CameraHandle(cameraTargetBone);
            if (cameraUpVectorBone != null)
            {
                cameraUpVectorHandle = new CameraHandle(cameraUpVectorBone);
            }

            modelSceneNode.AttachedObjects.Add(cameraPositionHandle);
            modelSceneNode.AttachedObjects.Add(cameraTargetHandle);
            if (cameraUpVectorHandle != null)
            {
                modelSceneNode.AttachedObjects.Add(cameraUpVectorHandle);
            }
        } 
        #endregion
    }
}
