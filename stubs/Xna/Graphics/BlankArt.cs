// Stand-in for XNA 3.1: BlankArt, the blank placeholders ContentManager hands out for missing art.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Stand-in only: blank instances of the art types (textures, effects, models, fonts).</summary>
    internal static class BlankArt
    {
        /// <summary>
        /// A 1x1 white Texture2D, an Effect whose parameters and techniques appear on first access,
        /// a Model with one root bone and no meshes, or a SpriteFont with a line spacing of 20;
        /// null when <paramref name="type"/> is not one of these. With no device, a new one is used.
        /// </summary>
        internal static object Create(Type type, GraphicsDevice device)
        {
            if (device == null)
                device = new GraphicsDevice();
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                Texture2D texture = new Texture2D(device, 1, 1);
                texture.SetData(new[] { Color.White });
                return texture;
            }
            if (type == typeof(Effect))
                return new Effect(device, true);
            if (type == typeof(Model))
                return new Model(new[] { new ModelBone("Root", null, Matrix.Identity) }, new ModelMesh[0]);
            if (type == typeof(SpriteFont))
                return new SpriteFont(20);
            return null;
        }
    }
}
