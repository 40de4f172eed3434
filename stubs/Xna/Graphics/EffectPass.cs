// Stand-in for XNA 3.1: EffectPass, one pass of a technique. Begin/End do nothing.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A render pass.</summary>
    public sealed class EffectPass
    {
        internal EffectPass() { }

        public void Begin() { }
        public void End() { }
    }
}
