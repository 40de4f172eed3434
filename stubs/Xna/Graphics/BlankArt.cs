// Stand-in for XNA 3.1: BlankArt, the blank placeholders ContentManager hands out for missing art.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Stand-in only: blank instances of the art types (textures, effects, models).</summary>
    internal static class BlankArt
    {
        /// <summary>
        /// A 1x1 Texture2D, an Effect whose parameters and techniques appear on first access,
        /// or a Model with one root bone and no meshes;
        /// null when <paramref name="type"/> is not one of these. With no device, a new one is used.
        /// </summary>
        internal static object Create(Type type, GraphicsDevice device)
        {
            if (device == null)
                device = new GraphicsDevice();
            if (type == typeof(Texture2D) || type == typeof(Texture))
                return new Texture2D(device, 1, 1);
            if (type == typeof(Effect))
                return new Effect(device, true);
            if (type == typeof(Model))
                return new Model(new[] { new ModelBone("Root", null, Matrix.Identity) }, new ModelMesh[0]);
            return null;
        }
    }
}
