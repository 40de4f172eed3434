// Stand-in for XNA 3.1: BasicEffect, the stock material effect of model meshes.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>The material of a model mesh: texture, diffuse color and specular power.</summary>
    public class BasicEffect : Effect
    {
        /// <summary>Stand-in only (the real one also takes an effect pool): lets a test or BlankArt build a mesh material.</summary>
        public BasicEffect(GraphicsDevice graphicsDevice) : base(graphicsDevice, false) { }

        public Texture2D Texture { get; set; }
        public Vector3 DiffuseColor { get; set; } = new Vector3(1f);
        public float SpecularPower { get; set; } = 16f;
    }
}
