using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.DebugDrawers
{
    /// <summary>
    /// Provides debug data visualization for the attached IObject3D object
    /// </summary>
    public class Object3DDebugDataSceneNode : SceneNode, IRenderable
    {
        /// <summary>
        /// Any object exposing a bounding volume and a world transformation; while null, nothing is
        /// registered or drawn.
        /// </summary>
        private IObject3D object3D;
        /// <summary>
        /// When true, the box corners are treated as local and transformed by the world matrix;
        /// when false they are drawn as given, already in world space.
        /// </summary>
        private bool boundingVolumeIsRelative;
        private float? axisLength = null;

        private bool renderEnabled = true;
        private RenderInstance request;

        /// <summary>
        /// Holds the box edge list followed by six axis endpoints; the axis endpoints are dropped
        /// again by rewinding the count.
        /// </summary>
        private Vector3[] lineVertices = new Vector3[30];
        private Vector3[] redLineVertices = new Vector3[2];
        private Vector3[] greenLineVertices = new Vector3[2];
        private Vector3[] blueLineVertices = new Vector3[2];
        private int vertexCount;

        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of Object3DDebugDataSceneNode.
        /// </summary>
        /// <param name="sceneManager">
        /// The scene manager this scene node is going to be managed by.
        /// </param>
        public Object3DDebugDataSceneNode(SceneManager sceneManager)
            : base(sceneManager)
        {
        }

        #endregion

        #region Public members

        public IObject3D Object3D
        {
            get { return object3D; }
            set { object3D = value; }
        }

        public bool BoundingVolumeIsRelative
        {
            get { return boundingVolumeIsRelative; }
            set { boundingVolumeIsRelative = value; }
        }

        /// <summary>
        /// This length (world units) specifies the length of an axis.
        /// If null (default) the length will be calculated dynamically and changes based on the size of the bounding volume.
        /// </summary>
        public float? AxisLength
        {
            get { return axisLength; }
            set { axisLength = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the render is enabled or not
        /// </summary>
        public virtual bool RenderEnabled
        {
            get { return renderEnabled; }
            set { renderEnabled = value; }
        }

        #endregion

        #region IRenderable members

        /// <summary>
        /// Register for rendering
        /// </summary>
        /// <param name="renderingSet">Provides detailed description about what should be rendered</param>
        public void RegisterForRendering(IRenderWorkingSet renderingSet)
        {
            if (object3D == null)
                return;

            // The render instance is created once and reused for every later registration.
            if (request == null)
                request = new RenderInstance(this, RenderPass.Debug, "Line", null);
            
            renderingSet.RegisterForRendering(request);
        }

        public virtual int Render(IRenderWorkingSet renderingSet)
        {
            if (object3D == null)
                return 0;

            UpdateLineVertices();
            // Draws only the box edges, because the count was rewound past the axis endpoints.
            this.SceneManager.RenderServices.LineRenderer.DrawLine(lineVertices, vertexCount, Color.Yellow, true);

            this.SceneManager.RenderServices.LineRenderer.DrawLine(redLineVertices, 2, Color.Red, true);
            this.SceneManager.RenderServices.LineRenderer.DrawLine(greenLineVertices, 2, Color.Green, true);
            this.SceneManager.RenderServices.LineRenderer.DrawLine(blueLineVertices, 2, Color.Blue, true);
            return 0;
        }

        private void UpdateLineVertices()
        {
            if (object3D == null)
                return;

            // Reset every frame so the shared array is refilled from the start.
            vertexCount = 0;

            // Calculate the axis length, depending on the size of the bounding volume.
            // If the bounding volume has no extent, use a predefined value.
            float length = 0.1f;
            // A degenerate box gives zero extent; the fallback keeps the axes visible. An extent
            // of 5 gives axes of length 0.5.
            if (object3D.BoundingVolume.Extent > float.Epsilon)
                length = object3D.BoundingVolume.Extent * 0.1f;
            // An explicit length always wins over the derived one.
            if (axisLength.HasValue)
                length = axisLength.Value;
            
           
            #region Axis aligned bounding box

            // Only axis aligned boxes get edges drawn; other volume types show the axes alone.
            if (object3D.BoundingVolume is AxisAlignedBoundingBoxVolume)
            {
                #region Bounding Box

                BoundingBox bounding = (object3D.BoundingVolume as AxisAlignedBoundingBoxVolume).BoundingBox;
                Vector3[] vertices = bounding.GetEdgeLineList();
                foreach (Vector3 vertex in vertices)
                {
                    if (boundingVolumeIsRelative)
                        lineVertices[vertexCount++] = Vector3.Transform(vertex, object3D.WorldTransformation);
                    else
                        lineVertices[vertexCount++] = vertex;
                }

                #endregion
            }

            #endregion

            #region Axis

            Vector3 objectSize;
            Quaternion objectOrientation;
            Vector3 objectPosition;
            // Scale is discarded so the axes keep their length whatever the object's size.
            object3D.WorldTransformation.Decompose(out objectSize, out objectOrientation, out objectPosition);

            // Each endpoint is also written into the shared array, then removed again by the
            // rewind below.
            redLineVertices[0] = lineVertices[vertexCount++] = Vector3.Zero;
            redLineVertices[1] = lineVertices[vertexCount++] = new Vector3(length, 0, 0);

            greenLineVertices[0] = lineVertices[vertexCount++] = Vector3.Zero;
            greenLineVertices[1] = lineVertices[vertexCount++] = new Vector3(0, length, 0);

            blueLineVertices[0] = lineVertices[vertexCount++] = Vector3.Zero;
            blueLineVertices[1] = lineVertices[vertexCount++] = new Vector3(0, 0, length);
            
            // Rotation is applied before translation, so the axes turn about the object's origin
            // and are then moved to its position.
            Matrix objectTransform = Matrix.CreateFromQuaternion(objectOrientation) * Matrix.CreateTranslation(objectPosition);
            for (int i = 0; i < 2; i++)
            {
                redLineVertices[i] = Vector3.Transform(redLineVertices[i], objectTransform);
                greenLineVertices[i] = Vector3.Transform(greenLineVertices[i], objectTransform);
                blueLineVertices[i] = Vector3.Transform(blueLineVertices[i], objectTransform);
            }

            // Rewinds past the six axis endpoints so the yellow pass draws the box edges only.
            vertexCount -= 6;

            #endregion
        }

        #endregion
    }
}
