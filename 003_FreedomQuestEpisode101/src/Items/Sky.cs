/*
 * Slowly spins three named child meshes of a sky model, stars, near clouds and far clouds, each
 * about its own axis while keeping its position. On the first update it captures each mesh's world
 * transform and then disables the model's own updates, so the transforms written here are not
 * replaced. Each later update rebuilds every transform from the captured base plus a growing
 * angle.
 */
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Services;
using Tools.ContentObjects.GameObjectsPipeline;
using SyroZo.SceneManagement.RenderableNodes;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Episode101.Items
{
    class Sky : Item
    {
        private Object3DSceneNode stars;
        private Matrix starsTransform;
        private float starsRotationAngle;

        private Object3DSceneNode nearClouds;
        private Matrix nearCloudsTransform;
        private float nearCloudsRotationAngle;

        private Object3DSceneNode farClouds;
        private Matrix farCloudsTransform;
        private float farCloudsRotationAngle;

        private bool gotTransforms = false;

        public Sky(GameObjectData data, GameServices gameServices)
            : base(data, gameServices)
        {
            //### Get the object3Ds.

            foreach (Object3DSceneNode cur in GraphicalObject.ModelSceneNode.Children)
            {
                // Children with other names are ignored.
                if (cur.Name == "stars") stars = cur;
                else if (cur.Name == "cloud-near") nearClouds = cur;
                else if (cur.Name == "cloud-far") farClouds = cur;
            }

        }
        /// <summary>
        /// Every update also sets the primary camera's far plane to 2000, reaching the camera
        /// through the stars node's scene manager.
        /// </summary>
        protected override void OnUpdate(float elapsedTime)
        {
            (stars.SceneManager.PrimaryCamera as SyroZo.SceneManagement.CameraSceneNode).FarPlane = 2000;


            //### Get the default transformations if this is the first update.
            if (!gotTransforms)
            {
                gotTransforms = true;
                // Update(0) brings the child world transforms up to date before they are read as
                // bases.
                GraphicalObject.ModelSceneNode.Update(0);
                GraphicalObject.ModelSceneNode.UpdateEnabled = false;
                starsTransform = stars.WorldTransformation;
                nearCloudsTransform = nearClouds.WorldTransformation;
                farCloudsTransform = farClouds.WorldTransformation;
            }


            //### Update the meshes.
            UpdateMesh(stars, starsTransform, ref starsRotationAngle, Vector3.Forward, .01f, elapsedTime);
            // Each angle grows by speed times elapsed time; at .03 the near clouds need about 209
            // units of time for a full turn (2π / .03).
            UpdateMesh(nearClouds, nearCloudsTransform, ref nearCloudsRotationAngle, Vector3.Up, .03f, elapsedTime);
            UpdateMesh(farClouds, farCloudsTransform, ref farCloudsRotationAngle, Vector3.Up, .04f, elapsedTime);


            base.OnUpdate(elapsedTime);
        }
        /// <summary>
        /// The spin happens about the mesh's own origin. Translation is removed from the base, the
        /// rotation is multiplied in front of it so that, in XNA's row-vector order, it acts first,
        /// and the original translation is then restored.
        /// </summary>
        private void UpdateMesh(Object3DSceneNode object3D, Matrix defaultTransform, ref float rotationAngle, Vector3 rotationAxis, float rotationSpeed, float elapsedTime)
        {
            rotationAngle += elapsedTime * rotationSpeed;
            Matrix rotationMatrix = Matrix.CreateFromAxisAngle(rotationAxis, rotationAngle);

            Matrix originMatrix = defaultTransform;
            originMatrix.Translation = Vector3.Zero;

            Matrix rotation = rotationMatrix * originMatrix;
            rotation.Translation = defaultTransform.Translation;

            object3D.WorldTransformation = rotation;

        }
    }
}
