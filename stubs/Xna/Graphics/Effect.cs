// Stand-in for XNA 3.1: Effect, a shader with parameters and techniques. Begin/End do nothing.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A shader: parameters keep the values set, techniques hold passes. A blank effect (BlankArt)
    /// creates any parameter or technique on its first access by name.
    /// </summary>
    public class Effect : GraphicsResource
    {
        /// <summary>Stand-in only. <paramref name="blank"/>: create parameters and techniques on first access by name.</summary>
        internal Effect(GraphicsDevice graphicsDevice, bool blank) : base(graphicsDevice)
        {
            Parameters = new EffectParameterCollection(blank);
            Techniques = new EffectTechniqueCollection(blank);
            CurrentTechnique = Techniques.Add("Default");
        }

        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }

        public void Begin() { }
        public void End() { }
        public void CommitChanges() { }
    }
}
