/*
 * Builds a multi-line text readout of the render statistics held by the scene manager's render
 * services. It adds the shadow setting and, when requested, the primary camera's position, target,
 * view direction and field of view. Update replaces the node's whole Text from scratch on each
 * call, so the readout shows the latest RenderDebugData values rather than piling up.
 */
using System;
using Microsoft.Xna.Framework;
using SyroZo.UI;
using SyroZo.Utilities.Core;
using SyroZo.SceneManagement.RenderableNodes;

namespace SyroZo.SceneManagement.DebugDrawers
{
    public class RenderDebugDataSceneNode : UITextSceneNode, IAnimated
    {
        /// <summary>
        /// Read only in Update; when false, the camera lines are left out of the text.
        /// </summary>
        private bool renderCameraProperties;

        public RenderDebugDataSceneNode(SceneManager sceneManager, ContentObjects.FontPipeline.Font font)
            : base(sceneManager)
        {
            Font = font;
            // Gives this text node the largest possible z-order value.
            ZOrder = float.MaxValue;
        }

        public bool RenderCameraProperties
        {
            get
            {
                return renderCameraProperties;
            }
            set
            {
                renderCameraProperties = value;
            }
        }

        #region IAnimated Members
        public bool UpdateEnabled
        {
            get
            {
                return true;
            }
        }

        public void Update(float elapsedTime)
        {
            // Assigning here rather than appending throws away the previous call's text, and each
            // statistic line ends with a newline so every value gets its own line.
            Text = "FPS: " + SceneManager.RenderServices.RenderDebugData.FrameRate + "\n";
            Text += "3D Objects: " + SceneManager.RenderServices.RenderDebugData.NumberOf3DObjectsRendered + "\n";
            Text += "Shadow Casters: " + SceneManager.RenderServices.RenderDebugData.NumberOfShadowCasterObjectsRendered + "\n";
            Text += "UI Objects: " + SceneManager.RenderServices.RenderDebugData.NumberOfUIObjectsRendered + "\n";
            Text += "Effect Changes: " + SceneManager.RenderServices.RenderDebugData.NumberOfEffectChanges + "\n";
            Text += "Polygons: " + SceneManager.RenderServices.RenderDebugData.NumberOfPolygonsRendered + "\n";
            // The shadow line has no trailing newline; the camera block below starts with one
            // instead, so the text does not end in an empty line when the camera lines are off.
            Text += "Shadow: ";
            if (SceneManager.RenderServices.RenderParameters.ShadowEnabled)
            {
                Text += SceneManager.RenderServices.RenderParameters.ShadowResolution.ToString();
            }
            else
            {
                Text += "Disabled";
            }

            // Each camera value is formatted to two decimals, so 1.2345 prints as 1.23.
            if(renderCameraProperties)
            {
                Text += string.Format("\nCamera Position: <{0:0.00}, {1:0.00}, {2:0.00}>\n", SceneManager.PrimaryCamera.Position.X, SceneManager.PrimaryCamera.Position.Y, SceneManager.PrimaryCamera.Position.Z);
                Text += string.Format("Camera Target: <{0:0.00}, {1:0.00}, {2:0.00}>\n", SceneManager.PrimaryCamera.Target.X, SceneManager.PrimaryCamera.Target.Y, SceneManager.PrimaryCamera.Target.Z);

                // The direction is the unit vector from the camera position toward its target; for
                // example, position (0,0,0) and target (0,0,10) print as <0.00, 0.00, 1.00>.
                Vector3 direction = Vector3.Normalize(SceneManager.PrimaryCamera.Target - SceneManager.PrimaryCamera.Position);
                Text += string.Format("Camera Direction: <{0:0.00}, {1:0.00}, {2:0.00}>\n", direction.X, direction.Y, direction.Z);

                Text += string.Format("Camera FOV: {0:0.00} = {1:0.00}\n", SceneManager.PrimaryCamera.FieldOfView, SceneManager.PrimaryCamera.FieldOfView * 180);
            }
        }
        #endregion
    }
}
