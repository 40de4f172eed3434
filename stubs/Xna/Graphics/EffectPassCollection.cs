// Stand-in for XNA 3.1: EffectPassCollection, the passes of a technique.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Passes by index.</summary>
    public sealed class EffectPassCollection
    {
        private readonly EffectPass[] passes;

        internal EffectPassCollection(params EffectPass[] passes) { this.passes = passes; }

        public int Count { get { return passes.Length; } }
        public EffectPass this[int index] { get { return passes[index]; } }
    }
}
