/*
 * Plots a scrolling line graph of one numeric debug variable in screen space, with a value readout
 * and a maximum label beside it. Each Update appends the variable's current value and the frame
 * time to a snapshot collection. It then rebuilds the two axis segments and the graph segments
 * from that history and refreshes both text nodes. Render only draws the point lists that Update
 * last built, and RegisterForRendering queues a cached debug line request only while a variable is
 * set.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.ContentObjects.FontPipeline;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.DebugDrawers
{
    public class VariableDebugDrawerSceneNode : UISceneNode, IAnimated
    {
        public VariableDebugDrawerSceneNode(SceneManager sceneManager, Font debugFont)
            : base(sceneManager)
        {
            // Both labels use this font and are measured with it, so it is required.
            if (debugFont == null)
                throw new ArgumentNullException("debugFont");

            currentValueTextSceneNode = new UITextSceneNode(sceneManager);
            currentValueTextSceneNode.Font = debugFont;
            currentValueTextSceneNode.ZOrder = 10000;

            maxValueTextSceneNode = new UITextSceneNode(sceneManager);
            maxValueTextSceneNode.Font = debugFont;
            maxValueTextSceneNode.ZOrder = 10000;
        }

        UITextSceneNode currentValueTextSceneNode;
        UITextSceneNode maxValueTextSceneNode;

        IVariableDebugDataProvider variable;
        public IVariableDebugDataProvider Variable
        {
            get { return variable; }
            set { variable = value; }
        }

        /// <summary>
        /// Screen rectangle of the graph in pixels; its right edge is where the graph starts, and
        /// the labels sit 10 pixels beyond it.
        /// </summary>
        Rectangle plotArea = new Rectangle(100, 100, 200, 100);
        public Rectangle PlotArea
        {
            get { return plotArea; }
            set { plotArea = value; }
        }

        public float HistoryDuration
        {
            get { return snapshots.HistoryDuration; }
            set { snapshots.HistoryDuration = value; }
        }

        /// <summary>
        /// Lower bound for the vertical scale: values are scaled against the larger of this and the
        /// largest recorded value. A maximum of 0.2 with the default of 1 therefore rises only 20
        /// of 100 pixels instead of filling the height.
        /// </summary>
        float minValue = 1f;
        public float MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        bool updateEnabled = true;
        public bool UpdateEnabled
        {
            get { return updateEnabled; }
            set { updateEnabled = value; }
        }

        List<Vector3> graphAxesLinePoints = new List<Vector3>();
        List<Vector3> graphLinePoints = new List<Vector3>();

        ValueSnapshotCollection snapshots = new ValueSnapshotCollection();

        RenderInstance request;

        public void Update(Single elapsedTime)
        {
            if (variable == null)
                return;

            // Values are recorded first so that the graph and the Max label already include this
            // frame's value.
            UpdateValues(elapsedTime);
            UpdateGraphAxesLines();
            UpdateGraphLines(elapsedTime);
            UpdateText();
        }

        private void UpdateValues(float elapsedTime)
        {
            snapshots.AddSnapshot(variable.Value, elapsedTime);
        }

        private void UpdateGraphAxesLines()
        {
            // Two segments as a line list: the bottom edge from left to right, then the right edge
            // from bottom to top.
            graphAxesLinePoints.Clear();
            graphAxesLinePoints.Add(new Vector3(plotArea.Left, plotArea.Bottom, 0));
            graphAxesLinePoints.Add(new Vector3(plotArea.Right, plotArea.Bottom, 0));
            graphAxesLinePoints.Add(new Vector3(plotArea.Right, plotArea.Bottom, 0));
            graphAxesLinePoints.Add(new Vector3(plotArea.Right, plotArea.Top, 0));
        }

        private void UpdateGraphLines(float elapsedTime)
        {
            graphLinePoints.Clear();

            float elapsed = 0f;
            // Pixels per second across and per unit of value up. With a 200 by 100 area, a 5
            // second history and a maximum of 2, these are 40 and 50, so a value of 1 sits 50
            // pixels above the bottom.
            float widthMultiplier = plotArea.Width / snapshots.HistoryDuration;
            float heightMultiplier = plotArea.Height / Math.Max(snapshots.MaxValue, minValue);
            Nullable<Vector3> lastPoint = null;

            foreach(ValueSnapshotCollection.ValueSnapshot snapshot in snapshots)
            {
                Vector3 point = new Vector3();
                // The first snapshot enumerated sits on the right edge, and each later one moves
                // left by the time recorded with the one before it.
                point.X = plotArea.Right - elapsed * widthMultiplier;
                point.Y = plotArea.Bottom - snapshot.Value * heightMultiplier;

                // Segments pair each point with the previous one, so n snapshots give n - 1
                // segments and a single snapshot draws nothing.
                if (lastPoint.HasValue)
                {
                    graphLinePoints.Add(lastPoint.Value);
                    graphLinePoints.Add(point);
                }

                lastPoint = point;
                elapsed += snapshot.ElapsedTime;
            }
        }

        private void UpdateText()
        {
            maxValueTextSceneNode.Text = String.Format("Max = {0:0.000}", snapshots.MaxValue);
            Size maxMsgSize = maxValueTextSceneNode.Font.MeasureText(maxValueTextSceneNode.Text);
            // The Max label is placed near the top-right and the current value near the
            // bottom-right, each offset by its own measured height.
            maxValueTextSceneNode.Location = new Vector2(plotArea.Right + 10, plotArea.Top + maxMsgSize.Height);

            currentValueTextSceneNode.Text = String.Format("{0} = {1:0.000}", variable.Name, variable.Value);
            Size currentMsgSize = currentValueTextSceneNode.Font.MeasureText(currentValueTextSceneNode.Text);
            currentValueTextSceneNode.Location = new Vector2(plotArea.Right + 10, plotArea.Bottom - currentMsgSize.Height);
        }

        public override void RegisterForRendering(IRenderWorkingSet renderingSet)
        {
            if (variable == null)
                return;

            if (request == null)
                request = new RenderInstance(this, RenderPass.Debug, "Line", null);
            renderingSet.RegisterForRendering(request);
        }

        public override int Render(IRenderWorkingSet renderingSet)
        {
            if (graphAxesLinePoints.Count > 0)
            {
                renderingSet.RenderServices.LineRenderer.Draw2DLine(graphAxesLinePoints, graphAxesLinePoints.Count, Color.White);
            }

            if (graphLinePoints.Count > 0)
            {
                renderingSet.RenderServices.LineRenderer.Draw2DLine(graphLinePoints, graphLinePoints.Count, Color.Yellow);
            }

            return 0;
        }
    }
}
