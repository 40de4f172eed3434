using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement
{
    /// <summary>
    /// Implements a scenenode to describe a point light
    /// </summary>
    public class PointLightSceneNode : SceneNode, ILight
    {
        Vector3 position;
        float range = 10;
        /// <summary>
        /// A sphere centred on the light with the light's range as radius; it is rebuilt whenever
        /// position or range changes.
        /// </summary>
        PointLightBoundingVolume boundingVolume = new PointLightBoundingVolume();

        bool lightEnabled = true;
        bool shadowCastingEnabled = true;
        Color color = Color.White;
        float intensity = 1;
        /// <summary>
        /// Initializes a new instance of PointLightSceneNode class.
        /// </summary>
        /// <param name="sceneManager">
        /// The scene manager this scene node is going to be managed by.
        /// </param>
        public PointLightSceneNode(SceneManager sceneManager)
            : base(sceneManager)
        {
            // Builds the sphere from the default position and range so it is valid before any
            // setter runs.
            UpdateBoundingVolume();
        }

        /// <summary>
        /// Gets or sets the position of the point light.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            set
            {
                position = value;
                UpdateBoundingVolume();
            }
        }

        /// <summary>
        /// Gets or sets the range of the point light.
        /// Attenuation factor will be calculated based on this parameter.
        /// </summary>
        public float Range
        {
            get { return range; }
            set
            {
                // Negative ranges clamp to zero, which gives a point-sized sphere.
                if (value < 0)
                    value = 0;
                range = value;
                UpdateBoundingVolume();
            }
        }

        public override IBoundingVolume BoundingVolume
        {
            get { return boundingVolume; }
        }

        #region ILight Members

        /// <summary>
        /// Gets sor sets a value indicating if the light is enabled or disabled
        /// </summary>
        public bool LightEnabled
        {
            get { return lightEnabled; }
            set { lightEnabled = value; }
        }
       
        /// <summary>
        /// Gets or sets a value that indicates if the light should case shadows
        /// </summary>
        public bool ShadowCastingEnabled
        {
            get { return shadowCastingEnabled; }
            set { shadowCastingEnabled = value; }
        }
        
        /// <summary>
        /// Gets or sets the light color
        /// </summary>
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the intensity factor of the light
        /// </summary>
        public float Intensity
        {
            get { return intensity; }
            set {
                // Negative intensity clamps to zero.
                if(value < 0)
                    value = 0;
                intensity = value;
            }
        }
        
        /// <summary>
        /// Gets the type of this light
        /// </summary>
        public LightType Type
        {
            get { return LightType.Point; }
        }

        #endregion

        #region Private members

        private void UpdateBoundingVolume()
        {
            boundingVolume.BoundingSphere = new BoundingSphere(position, range);
        }

        #endregion
    }
}
