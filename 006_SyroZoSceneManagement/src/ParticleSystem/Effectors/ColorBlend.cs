using System;
using System.Collections.Generic;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement.ParticleSystem.Effectors
{
    /// <summary>
    /// Represents an effector to change the color over time for particltes. 
    /// This will allow for multiple colors to be created by the user and then
    /// it will interpolate between the values during program execution.
    /// </summary>
    [Serializable]
    public class ColorBlend
    {
        /// <summary>
        /// Two arrays the first is for all the colors (all of which will be Linearly interpolated)
        /// The second array is for the positions between 0 -> 1. 0 represents the start while 1 represents the end:
        /// i.e:
        /// colors[ 0, 1, 0, 1 ];
        /// positions[ 0, 0.33f, 0.66f, 1 ];
        /// This will start off at red move to blue by the 1/3 mark then move back to red by 2/3's of the total
        /// time of the particle. In this example the final color will / should be identical to the origianl 
        /// color the particle was emitted with.
        /// </summary>
        private Color[] colors;
        /// <summary>
        /// Each entry pairs with the color at the same index, so both arrays are expected to have
        /// equal length.
        /// </summary>
        private float[] positions;

        #region Constructors
        /// <summary>
        /// Leaves both arrays null until they are assigned through the properties.
        /// </summary>
        public ColorBlend()
        {
        }

        /// <summary>
        /// Entries start as default colors and zero positions until filled in.
        /// </summary>
        public ColorBlend(Int32 count)
        {
            colors = new Color[count];
            positions = new float[count];
        }
        #endregion

        #region Properties
        /// <summary>
        /// Contains All the Colors that will be used in the color blend object.
        /// </summary>
        public Color[] Colors
        {
            get { return colors; }
            set { colors = value; }
        }

        /// <summary>
        /// Contains Al the positions that correspond to the colors in the Colors List
        /// </summary>
        public float[] Positions
        {
            get { return positions; }
            set { positions = value; }
        }
        #endregion
    }
}
