/*
 * Holds optional per-material values and merges two sets of them. GetOverriden starts from a copy
 * of the original and replaces each field for which the override supplies a non-null value. Fields
 * left unset in the override keep the original's values.
 */
namespace SyroZo.SceneManagement.RenderableNodes
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;


    public struct MaterialProperties
    {
        public Vector4? MaterialDiffuse;
        public float? MaterialSpecularPower;

        public Texture2D DiffuseTexture;

        public Texture2D GlowMap;


        public static MaterialProperties GetOverriden(
            MaterialProperties original,
            MaterialProperties? overrideMaterial)
        {
            MaterialProperties result = original;

            // A null override returns the original values unchanged.
            if (overrideMaterial != null) {
                if (overrideMaterial.Value.DiffuseTexture != null) {
                    result.DiffuseTexture = overrideMaterial.Value.DiffuseTexture;
                }

                if (overrideMaterial.Value.GlowMap != null) {
                    result.GlowMap = overrideMaterial.Value.GlowMap;
                }

                if (overrideMaterial.Value.MaterialDiffuse != null) {
                    // A null texture or value in the override never clears the original's, so an
                    // override cannot reset a field to null.
                    result.MaterialDiffuse = new Vector4(overrideMaterial.Value.MaterialDiffuse.Value.X, overrideMaterial.Value.MaterialDiffuse.Value.Y, overrideMaterial.Value.MaterialDiffuse.Value.Z, overrideMaterial.Value.MaterialDiffuse.Value.W);
                }

                if (overrideMaterial.Value.MaterialSpecularPower != null) {
                    result.MaterialSpecularPower = new float?(overrideMaterial.Value.MaterialSpecularPower.Value);
                }
            }

            return result;
        }
    }
}
