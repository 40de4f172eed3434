/*
 * Collects line segments into three fixed buffers of 10000 vertices: depth-tested 3D, untested 3D
 * and screen-space 2D. DrawLine and Draw2DLine only copy points, so End must run once per frame
 * after them. End draws each non-empty buffer with the "Line" effect and resets that buffer's
 * count to zero.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement.RenderManagement
{
    public class LineRenderer
    {
        /// <summary>
        /// Capacity per buffer in vertices, which is 5000 segments; points beyond it are dropped.
        /// </summary>
        const int MaxVertices = 10000;

        private GraphicsDevice graphicsDevice;


        int zTestedVertices3DCount;
        VertexPositionColor[] zTestedVertices3D = new VertexPositionColor[MaxVertices];
        
        int zUnTestedVertices3DCount;
        VertexPositionColor[] zUnTestedVertices3D = new VertexPositionColor[MaxVertices];
        
        int vertices2DCount;
        VertexPositionColor[] vertices2D = new VertexPositionColor[MaxVertices];
        
        public LineRenderer(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
        }

        public void Begin()
        {

        }

        public void DrawLine(IEnumerable<Vector3> lineListPoints,
                             int count,
                             Color color,
                             bool enableZTest)
        {
            // Depth-tested lines are hidden behind geometry; untested ones draw over it.
            if (enableZTest)
            {
                CachePoints(lineListPoints, count, color, ref this.zTestedVertices3D, ref this.zTestedVertices3DCount);
            }
            else
            {
                CachePoints(lineListPoints, count, color, ref this.zUnTestedVertices3D, ref this.zUnTestedVertices3DCount);
            }
        }

        public void Draw2DLine(IEnumerable<Vector3> lineListPoints,
                               int count,
                               Color color)
        {
            CachePoints(lineListPoints, count, color, ref this.vertices2D, ref this.vertices2DCount);
        }

        public void End(IRenderWorkingSet renderingSet)
        {
            // GetEffect throws if no effect named "Line" is registered; this check catches one
            // that is registered but is not a LineEffect.
            SyroZo.SceneManagement.EffectManagement.LineEffect effect = EffectCache.GetEffect("Line") as SyroZo.SceneManagement.EffectManagement.LineEffect;
            if (effect == null)
            {
                throw new InvalidOperationException("There should be a effect named 'Line' in effect cache before using the LineRenderer");
            }

            effect.Begin(renderingSet);
            effect.SetGlobalParameters(renderingSet);
            effect.CommitChanges();
            

            // Alpha blending is set before the batches and stays enabled after End returns.
            this.graphicsDevice.RenderState.AlphaBlendEnable = true;
            this.graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            this.graphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            {
                // Depth-tested lines go first with the depth buffer on; depth is then turned off
                // once for both remaining batches.
                if (this.zTestedVertices3DCount > 0)
                {
                    effect.IsRenderingScreenSpace = false;
                    this.graphicsDevice.RenderState.DepthBufferEnable = true;
                    // Count / 2 is the segment count for a line list; with 5 vertices, 2 segments
                    // are drawn and the fifth vertex is ignored.
                    this.graphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, this.zTestedVertices3D, 0, zTestedVertices3DCount / 2);

                    zTestedVertices3DCount = 0;
                }

                if (this.zUnTestedVertices3DCount > 0 || vertices2DCount > 0)
                {
                    this.graphicsDevice.RenderState.DepthBufferEnable = false;

                    if (this.zUnTestedVertices3DCount > 0)
                    {
                        effect.IsRenderingScreenSpace = false;
                        this.graphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, this.zUnTestedVertices3D, 0, zUnTestedVertices3DCount / 2);
                        zUnTestedVertices3DCount = 0;
                    }

                    if (vertices2DCount > 0)
                    {
                        // The same effect switches to screen-space mode only for the 2D batch.
                        effect.IsRenderingScreenSpace = true;
                        this.graphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, this.vertices2D, 0, vertices2DCount / 2);
                        vertices2DCount = 0;
                    }
                }
            }

            effect.End();
        }

        /// <summary>
        /// Copies up to count points from the sequence into the buffer at verticesCount, advancing
        /// it. It stops early when the sequence ends or the buffer is full, without any error.
        /// </summary>
        private void CachePoints(IEnumerable<Vector3> lineListPoints,
                                 int count,
                                 Color color,
                                 ref VertexPositionColor[] vertices,
                                 ref int verticesCount)
        {
            int index = 0;
            foreach (Vector3 point in lineListPoints)
            {
                if (index >= count)
                {
                    break;
                }

                // A full buffer drops the rest of this call's points, and later calls add nothing
                // until End resets the count.
                if (verticesCount >= vertices.Length)
                {
                    break;
                }

                vertices[verticesCount].Position = point;
                vertices[verticesCount].Color = color;
                verticesCount++;
                index++;
            }
        }
    }
}
