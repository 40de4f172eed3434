/*
 * Line effect that draws position-and-colour vertices with no fog, lighting or shadow parameters,
 * and can swap its camera for a pixel-space projection. Switching IsRenderingScreenSpace while the
 * effect is active restarts it on the same rendering set so the new matrices reach the following
 * draws; otherwise the change is picked up the next time global parameters are set.
 */
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement.EffectManagement;
using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.EffectManagement
{
    public class LineEffect : Object3DEffect
    {
        bool isRenderingScreenSpace;

        VertexDeclaration vertexDeclaration;
        #region Properties
        public bool IsRenderingScreenSpace
        {
            get { return isRenderingScreenSpace; }
            set
            {
                if (isRenderingScreenSpace == value) return;
                isRenderingScreenSpace = value;
                if (IsBeginCalled)
                {
                    // The set is captured before End(), so Begin() and SetGlobalParameters() get
                    // the same set back; CommitChanges() then pushes the rebuilt camera matrices
                    // before any further draw.
                    var set = CurrentRenderingSet;
                    End();
                    Begin(set);
                    SetGlobalParameters(set);
                    CommitChanges();
                }
            }
        }

        public override int VertexStride
        {
            get { return VertexPositionColor.SizeInBytes; }
        }

        protected override VertexDeclaration VertexDeclaration
        {
            get { return vertexDeclaration; }
        }

        protected override bool HasFogParameters
        {
            get { return false; }
        }

        protected override bool HasLightingParameters
        {
            get { return false; }
        }

        protected override bool HasShadowParameters
        {
            get { return false; }
        }
        #endregion
        #region Initalize
        public LineEffect(Effect effect, string effectName)
            : base(effect, effectName)
        {
            vertexDeclaration = new VertexDeclaration(effect.GraphicsDevice,
                VertexPositionColor.VertexElements);
        }
        #endregion

        #region Implementation
        protected override void SetCameraParameters(IRenderWorkingSet renderSet)
        {
            if (isRenderingScreenSpace)
            {
                var view = Matrix.CreateLookAt(Vector3.Zero, Vector3.Forward, Vector3.Up);
                // Left 0, right width, bottom height and top 0 map pixels with y growing downward:
                // on 800×600, the point (800, 600) lands at clip (1, −1), the bottom-right corner.
                var projection = Matrix.CreateOrthographicOffCenter(
                    0, renderSet.Camera.Resolution.Width, renderSet.Camera.Resolution.Height, 0.0f, 0.0f, 1.0f);
                viewMatrix.CurrentValue = view;
                projectionMatrix.CurrentValue = projection;
                viewProjectionMatrix.CurrentValue = view * projection;
                viewerPosition.CurrentValue = Vector3.Zero;
            }
            else
                base.SetCameraParameters(renderSet);
        }
        #endregion

        
    }
}
