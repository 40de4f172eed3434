// Stand-in for XNA 3.1: EffectTechniqueCollection, the techniques of an effect.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Techniques by name (null when missing, unless the collection creates missing ones).</summary>
    public sealed class EffectTechniqueCollection
    {
        private readonly List<EffectTechnique> techniques = new List<EffectTechnique>();
        private readonly bool createMissing;

        internal EffectTechniqueCollection(bool createMissing) { this.createMissing = createMissing; }

        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique found = techniques.Find(t => t.Name == name);
                return found == null && createMissing ? Add(name) : found;
            }
        }

        internal EffectTechnique Add(string name)
        {
            EffectTechnique technique = new EffectTechnique(name);
            techniques.Add(technique);
            return technique;
        }
    }
}
