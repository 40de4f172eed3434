// Stand-in for XNA 3.1: EffectTechnique, a named set of passes.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A technique with one pass.</summary>
    public sealed class EffectTechnique
    {
        internal EffectTechnique(string name)
        {
            Name = name;
            Passes = new EffectPassCollection(new EffectPass());
        }

        public string Name { get; private set; }
        public EffectPassCollection Passes { get; private set; }
    }
}
