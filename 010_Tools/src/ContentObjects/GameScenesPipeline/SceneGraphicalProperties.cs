using Microsoft.Xna.Framework.Graphics;

namespace Tools.ContentObjects.GameScenesPipeline
{
    /// <summary>
    /// The fog and ambient light of a scene.
    /// </summary>
    public class SceneGraphicalProperties
    {
        /// <summary>
        /// Gets or sets whether the scene has fog.
        /// </summary>
        public bool FogEnabled { get; set; }

        /// <summary>
        /// Gets or sets the fog color.
        /// </summary>
        public Color FogColor { get; set; }

        /// <summary>
        /// Gets or sets the distance where the fog starts.
        /// </summary>
        public float FogStart { get; set; }

        /// <summary>
        /// Gets or sets the distance where the fog is full.
        /// </summary>
        public float FogEnd { get; set; }

        /// <summary>
        /// Gets or sets the ambient light color.
        /// </summary>
        public Color AmbientLight { get; set; }
    }
}
