/*
 * Draws a small red, green and blue line triad along the world X, Y and Z axes in the debug render
 * pass. The triad is anchored at a world point found by unprojecting a fixed spot in the primary
 * camera's view. RegisterForRendering queues one render instance that is created on first use.
 * Render recomputes the line endpoints from the current camera before drawing, so the triad moves
 * with the camera every frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.UI;
using SyroZo.ContentObjects.FontPipeline;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.DebugDrawers
{
    public class WorldAxesDebugDrawer: SceneNode, IRenderable
    {
        private RenderInstance request;
        /// <summary>
        /// Each array holds the start and end point of one axis line and is refilled in place on
        /// every Render rather than reallocated.
        /// </summary>
        private Vector3[] xLinePoints = new Vector3[2];
        private Vector3[] yLinePoints = new Vector3[2];
        private Vector3[] zLinePoints = new Vector3[2];
        private bool renderEnabled = true;

        public WorldAxesDebugDrawer(SceneManager sceneManager)
            : base(sceneManager)
        {
        }
        
        private void UpdateLines()
        {
            // The screen point lies at 10% of the width and 90% of the height, with a normalized
            // depth of 0.5; for example, a 1280x720 resolution gives (128, 648, 0.5).
            Vector3 screenPosition = new Vector3(SceneManager.PrimaryCamera.Resolution.Width * 0.1f,
                SceneManager.PrimaryCamera.Resolution.Height * 0.9f,
                0.5f);

            Vector3 position = SceneManager.PrimaryCamera.UnProject(screenPosition);

            // Each axis line is 0.01 world units long, measured from the unprojected point.
            float size = 0.01f;

            xLinePoints[0] = Vector3.Zero;
            xLinePoints[1] = new Vector3(size, 0, 0);

            yLinePoints[0] = Vector3.Zero;
            yLinePoints[1] = new Vector3(0, size, 0);

            zLinePoints[0] = Vector3.Zero;
            zLinePoints[1] = new Vector3(0, 0, size);


            // Shifts both endpoints of all three lines from the origin to the unprojected point.
            for (Int32 index = 0; index < 2; ++index)
            {
                xLinePoints[index] += position;
                yLinePoints[index] += position;
                zLinePoints[index] += position;
            }
        }

        public bool RenderEnabled
        {
            get
            {
                return renderEnabled;
            }
            set
            {
                renderEnabled = value;
            }
        }

        public void RegisterForRendering(IRenderWorkingSet renderingSet)
        {
            // The render instance is created on the first registration and the same one is
            // registered on every later call.
            if(request == null)
            {
                request = new RenderInstance(this, RenderPass.Debug, "Line", null);
            }
                
            renderingSet.RegisterForRendering(request);
        }

        public int Render(IRenderWorkingSet renderingSet)
        {
            UpdateLines();
            renderingSet.RenderServices.LineRenderer.DrawLine(xLinePoints, xLinePoints.Length, Color.Red, false);
            renderingSet.RenderServices.LineRenderer.DrawLine(yLinePoints, yLinePoints.Length, Color.Green, false);
            renderingSet.RenderServices.LineRenderer.DrawLine(zLinePoints, zLinePoints.Length, Color.Blue, false);

            return 0;
        }
    }
}
