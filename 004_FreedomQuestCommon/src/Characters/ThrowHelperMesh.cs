/*
 * Draws an aiming guide for a throw: a translucent, tapering five-sided tube along the predicted
 * flight path. Update first predicts the path from the release position and InitialVelocity, using
 * the assigned RigidBody's acceleration and damping and stopping at the first ray-cast hit or at
 * 100 points. It then places a rotated copy of a radius-0.1 ring at each path point, builds strip
 * and cap indices, refits the bounding box and pulses the alpha. Render draws one triangle strip
 * per side plus a triangle list for the cap. RigidBody has to be set before the first Update,
 * since the prediction reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Physics;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.EffectManagement;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace FreedomQuest.Common.Characters
{
    internal class ThrowHelperMesh : Object3DSceneNode, IAnimated
    {
        private Vector3 offset = Vector3.Zero;

        /// <summary>
        /// Corners per ring; also the number of triangle strips Render issues, and the cap uses
        /// numberOfSides - 2 = 3 triangles.
        /// </summary>
        private int numberOfSides = 5;
        private float radius = 0.1f;

        private World physicsWorld;
        private IPositioned3D throwReleasePosition;

        private AxisAlignedBoundingBoxVolume boundingVolume = new AxisAlignedBoundingBoxVolume(new BoundingBox());

        private List<Vector3> positions = new List<Vector3>();
        /// <summary>
        /// Upper bound on predicted path points, so at most 99 segments; the largest vertex index,
        /// 100 × 6 - 1 = 599, then fits easily in a short.
        /// </summary>
        private int maxPositions = 100;

        private RigidBody characterRigidBody;
        private Vector3 initialVelocity;
        private RigidBody rigidBody;

        /// <summary>
        /// Bodies the prediction's ray casts ignore, holding only the throwing character's body so
        /// the path does not stop on the thrower.
        /// </summary>
        private List<RigidBody> exceptions = new List<RigidBody>(1);

        public ThrowHelperMesh(SceneManager sceneManager, World physicsWorld, IPositioned3D throwReleasePosition, RigidBody characterRigidBody) : base(sceneManager)
        {
            this.physicsWorld = physicsWorld;
            this.characterRigidBody = characterRigidBody;
            exceptions.Add(characterRigidBody);

            this.throwReleasePosition = throwReleasePosition;

            // A non-shadow-casting, additive, alpha-blended overlay that does not write depth, so
            // it never hides geometry drawn after it.
            IsShadowCaster = false;
            IsUsingAdditiveBlending = true;
            NeedsAlphaBlending = true;
            DepthBufferWriteEnable = false;

            MaterialProperties materialProperties = new MaterialProperties();
            materialProperties.DiffuseTexture = EffectCache.WhiteTexture;
            materialProperties.GlowMap = EffectCache.WhiteTexture;
            materialProperties.MaterialDiffuse = new Vector4(1.0f, 1.0f, 1.0f, 0.1f);
            materialProperties.MaterialSpecularPower = 1.0f;
            OverrideMaterial = materialProperties;
        }

        public Vector3 InitialVelocity
        {
            get { return initialVelocity; }
            set { initialVelocity = value; }
        }

        public RigidBody RigidBody
        {
            get { return rigidBody; }
            set { rigidBody = value; }
        }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        /// <value>The offset.</value>
        public Vector3 Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        /// <summary>
        /// Gets a value indicating whether update is enabled
        /// </summary>
        /// <value><c>true</c> if [update enabled]; otherwise, <c>false</c>.</value>
        public bool UpdateEnabled
        {
            get { return RenderEnabled; }
        }

        #region IAnimated Members

        /// <summary>
        /// Order matters: vertex and index counts and the bounding box all depend on the path
        /// points extracted first, and the vertices need the ring built just before.
        /// </summary>
        public void Update(float elapsedTime)
        {
            ExtractRingPositions();

            CreateRing();

            FillVertexBuffer();
            FillIndexBuffer();

            UpdateBoundingVolume();

            UpdateMaterial(elapsedTime);
        }

        float time;

        private void UpdateMaterial(float elapsedTime)
        {
            time += elapsedTime;
            // Alpha pulses between 0.1 and 0.6, repeating every π/2 ≈ 1.57 seconds; at time π/4,
            // sin(π/2) = 1 gives (0.2 + 1) × 0.5 = 0.6.
            float alpha = (0.2f + (float)Math.Abs(Math.Sin(time * 2))) * 0.5f;

            MaterialProperties materialProperties = new MaterialProperties();
            materialProperties.DiffuseTexture = EffectCache.WhiteTexture;
            materialProperties.GlowMap = EffectCache.WhiteTexture;
            materialProperties.MaterialDiffuse = new Vector4(1.0f, 1.0f, 1.0f, alpha);
            materialProperties.MaterialSpecularPower = 1.0f;
            OverrideMaterial = materialProperties;
        }
        #endregion

        #region Helpers
        protected override bool CanBeRendered
        {
            get { return true; }
        }

        protected override string EffectName
        {
            get { return "StaticMesh"; }
        }

        public override int Render(IRenderWorkingSet renderingSet)
        {
            SetSharedParameters(renderingSet);

            var effect = renderingSet.CurrentEffect as BaseEffect as StaticMeshEffect;

            effect.SetMaterialProperties(OverrideMaterial.Value);

            effect.WorldMatrix.CurrentValue = Matrix.Identity;
            effect.CommitChanges();

            // Each side's strip covers 2 indices per path point: with 100 points, strip i starts
            // at index 200 × i and draws 198 triangles.
            for (int i = 0; i < numberOfSides; i++)
            {
                SceneManager.RenderServices.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleStrip, vertices, 0, vertices.Length, indices, i * ((indices.Length - (numberOfSides - 2) * 3) / numberOfSides), (NumTriangles - (numberOfSides - 2)) / numberOfSides);
            }

            // The cap occupies the last (numberOfSides - 2) × 3 = 9 indices.
            SceneManager.RenderServices.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, indices.Length - (numberOfSides - 2) * 3, numberOfSides - 2);

            ResetParameters(renderingSet);

            return NumTriangles;
        }

        private void RenderDebugData(IRenderWorkingSet renderingSet)
        {
            Vector3[] buffer = new Vector3[2];
            for (int i = 1; i < positions.Count; i++)
            {
                buffer[0] = positions[i - 1];
                buffer[1] = positions[i];
                renderingSet.RenderServices.LineRenderer.DrawLine(buffer, 2, Color.Yellow, false);
            }
        }

        private int NumTriangles
        {
            get
            {
                // Two triangles per side per path segment plus the cap: 100 points give 5 × 99 × 2
                // + 3 = 993.
                int numTriangles = numberOfSides * (positions.Count - 1) * 2;
                //we have to reuse the first and last vertex-lines for the endings
                numTriangles += numberOfSides - 2;

                return numTriangles;
            }
        }

        protected override void UpdateBoundingVolume()
        {
            // The box spans the path points and is grown by the tube radius, since ring vertices
            // lie up to 0.1 off the path.
            BoundingBox boundingBox = BoundingBox.CreateFromPoints(positions);
            boundingBox = boundingBox.Grow(radius);

            boundingVolume.BoundingBox = boundingBox;
            SetBoundingVolume(boundingVolume);
        }

        private void ExtractRingPositions()
        {
            positions.Clear();

            // Steps at the physics world's largest time step, starting at the release transform's
            // translation plus offset.
            float timeDelta = physicsWorld.MaxTimeStep;
            Vector3 currentPosition = throwReleasePosition.WorldTransformation.Translation + offset;
            positions.Add(currentPosition);
            Vector3 currentVelocity = initialVelocity;
            Vector3 lastPosition = currentPosition;
            while (positions.Count < maxPositions)
            {
                Vector3 acceleration = RigidBody.Acceleration;

                // Velocity is updated before position, and damping is LinearDamping raised to the
                // step length; for example an acceleration of (0, -9.8, 0) over a 0.01 step lowers
                // the vertical speed by 0.098 before damping.
                currentVelocity += acceleration * timeDelta;
                currentVelocity *= (float)Math.Pow(RigidBody.LinearDamping, timeDelta);

                currentPosition += currentVelocity * timeDelta;

                // Each step is ray-cast from the last point, and a hit ends the path at the impact
                // point. The first step always adds a point, so there are always at least two,
                // which FillVertexBuffer needs.
                LimitedRay test = new LimitedRay(lastPosition, currentPosition);
                var rayCastResult = physicsWorld.GetRayCastResult(test, exceptions);

                if (rayCastResult != null)
                {
                    currentPosition = rayCastResult.Position;
                    positions.Add(rayCastResult.Position);
                    return;
                }
                else
                {
                    positions.Add(currentPosition);
                    lastPosition = currentPosition;                
                }             
            }
        }

        private void CreateRing()
        {
            if (ringVertexPositions == null || ringVertexPositions.Length != numberOfSides)
            {
                ringVertexPositions = new Vector3[numberOfSides];
                ringNormals = new Vector3[numberOfSides];
            }

            for (int i = 0; i < ringVertexPositions.Length; i++)
            {
                // Corners are 2π/5 = 72 degrees apart on a circle of radius 0.1 in the local YZ
                // plane, around the X axis that later maps onto the path direction.
                double angle = 2 * Math.PI / ringVertexPositions.Length * i;

                ringVertexPositions[i] = new Vector3(0, radius * (float)Math.Sin(angle), radius * (float)Math.Cos(angle));
                ringNormals[i] = Vector3.Normalize(ringVertexPositions[i]);
            }
        }

        private void FillVertexBuffer()
        {
            // Each ring stores one extra vertex repeating its first corner so the texture seam can
            // run from 0 to 1; 100 points need 100 × 6 = 600 vertices.
            int numVertices = positions.Count * (numberOfSides + 1);
            if (vertices == null || vertices.Length != numVertices)
            {
                vertices = new VertexPositionNormalTexture[numVertices];
            }

            Vector3 previousDirection;
            Vector3 currentDirection = previousDirection = Vector3.Normalize(positions[1] - positions[0]);
            // The first ring's orientation comes from a basis around the first segment; later
            // rings rotate on from it instead of building new bases.
            Matrix rotationMatrix = GetBasisRotationMatrix(currentDirection);
            AddSingleRingVertices(0, rotationMatrix * Matrix.CreateTranslation(positions[0]));

            for (int i = 1; i < positions.Count - 1; i++)
            {
                currentDirection = Vector3.Normalize(positions[i + 1] - positions[i]);
                // The frame turns by half the bend before ring i is placed and by the other half
                // after, so each inner ring sits on the bisector between its incoming and outgoing
                // segments.
                float angle = (float)Math.Acos(Vector3.Dot(currentDirection, previousDirection));
                Vector3 rotationAxis = Vector3.Cross(previousDirection, currentDirection);
                if (rotationAxis != Vector3.Zero)
                {
                    rotationMatrix *= Matrix.CreateFromAxisAngle(Vector3.Normalize(rotationAxis), angle / 2.0f);
                }

                // Inner rings shrink linearly along the path: with 100 points, ring 50 is scaled
                // by 1 - 50/99 ≈ 0.495.
                float scale = 1.0f - (float)i / (positions.Count - 1);

                AddSingleRingVertices(i, rotationMatrix * Matrix.CreateScale(scale) * Matrix.CreateTranslation(positions[i]));

                if (rotationAxis != Vector3.Zero)
                {
                    rotationMatrix *= Matrix.CreateFromAxisAngle(Vector3.Normalize(rotationAxis), angle / 2.0f);
                }
                Vector3 bla = new Vector3(1, 0, 0);
                bla = Vector3.TransformNormal(bla, rotationMatrix);

                previousDirection = currentDirection;
            }

            AddSingleRingVertices(positions.Count - 1, rotationMatrix * Matrix.CreateTranslation(positions[positions.Count - 1]));
        }

        /// <summary>
        /// Ring r fills slots from r × (numberOfSides + 1) onward; the last slot wraps back to
        /// corner 0 with texture x = 1.
        /// </summary>
        private void AddSingleRingVertices(int ringIndex, Matrix transformation)
        {
            int bufferIndex = ringIndex * (numberOfSides + 1);
            for (int i = 0; i < numberOfSides + 1; i++)
            {
                int index = i == numberOfSides ? 0 : i;
                Vector3 position = Vector3.Transform(ringVertexPositions[index], transformation);

                Vector3 normal = Vector3.Normalize(Vector3.TransformNormal(ringNormals[index], transformation));
                Vector2 texCoord = GetTextureCoordinates(i, ringIndex);

                vertices[bufferIndex + i] = new VertexPositionNormalTexture(position, normal, texCoord);
            }
        }

        private Vector2 GetTextureCoordinates(int ringVertexIndex, int ringIndex)
        {
            // u equals (count - 1) / 2π, so y runs from 0 at the first ring to about 15.76 at the
            // last of 100, while x runs 0 to 1 around the ring.
            float u = (radius * (positions.Count - 1) / (MathHelper.TwoPi * radius));
            float x = (float)ringVertexIndex / (float)numberOfSides;
            float y = ((float)ringIndex / (float)(positions.Count - 1)) * u;

            Vector2 texCoord = new Vector2(x, y);
            return texCoord;
        }

        /// <summary>
        /// Builds an orthonormal frame with the direction as Right. It reuses the previous call's
        /// up tangent unless the direction is parallel to it, so the tube does not spin from frame
        /// to frame. Otherwise the helper axis is Y when |X| &gt; |Y| and X otherwise, and two
        /// cross products make the tangents perpendicular.
        /// </summary>
        private Matrix GetBasisRotationMatrix(Vector3 direction)
        {
            Vector3[] tangents = new Vector3[2];

            if (previousFrameBasisTangents == null || Vector3.Cross(direction, previousFrameBasisTangents[0]) == Vector3.Zero)
            {
                if (Math.Abs(direction.X) > Math.Abs(direction.Y))
                {
                    tangents[0] = new Vector3(0, 1, 0);
                }
                else
                {
                    tangents[0] = new Vector3(1, 0, 0);
                }

                tangents[1] = Vector3.Normalize(Vector3.Cross(direction, tangents[0]));
                tangents[0] = Vector3.Normalize(Vector3.Cross(tangents[1], direction));
            }
            else
            {
                tangents[0] = previousFrameBasisTangents[0];
                tangents[1] = previousFrameBasisTangents[1];

                tangents[1] = Vector3.Normalize(Vector3.Cross(direction, tangents[0]));
                tangents[0] = Vector3.Normalize(Vector3.Cross(tangents[1], direction));
            }

            Matrix result = Matrix.Identity;
            result.Right = direction;
            result.Up = tangents[0];
            result.Backward = tangents[1];

            if (previousFrameBasisTangents == null)
            {
                previousFrameBasisTangents = new Vector3[2];
            }

            previousFrameBasisTangents[0] = tangents[0];
            previousFrameBasisTangents[1] = tangents[1];

            return result;
        }

        private void FillIndexBuffer()
        {
            // One strip per side alternating corners i and i + 1 of every ring, plus the cap: 100
            // points give 2 × 100 × 5 + 9 = 1009 indices.
            int numIndices = 2 * positions.Count * numberOfSides;
            //we reuse the first and last vertices to close the butt and front, same number as one 'strip'
            numIndices += (numberOfSides - 2) * 3;

            if (indices == null || indices.Length != numIndices)
            {
                indices = new short[numIndices];
            }

            int indicesIndex = 0;
            for (int i = 0; i < numberOfSides; i++)
            {
                for (int j = 0; j < positions.Count; j++)
                {
                    indices[indicesIndex++] = (short)(j * (numberOfSides + 1) + i);
                    indices[indicesIndex++] = (short)(j * (numberOfSides + 1) + i + 1);
                }
            }

            // The cap is a fan over ring 0's corners sharing corner 0: triangles (0, 2, 1), (0, 3,
            // 2) and (0, 4, 3).
            for (int i = 0; i < numberOfSides - 2; i++)
            {
                indices[indicesIndex++] = 0;
                indices[indicesIndex++] = (short)(i + 2);
                indices[indicesIndex++] = (short)(i + 1);
            }
        }

        /// <summary>
        /// Buffers are cached across updates and reallocated only when their needed length changes;
        /// previousFrameBasisTangents keeps the first ring's frame between frames.
        /// </summary>
        Vector3[] ringVertexPositions;
        Vector3[] ringNormals;
        Vector3[] previousFrameBasisTangents;

        VertexPositionNormalTexture[] vertices;

        short[] indices; 
        #endregion
    }
}
