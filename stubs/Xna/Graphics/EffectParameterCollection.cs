// Stand-in for XNA 3.1: EffectParameterCollection, the parameters of an effect.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Parameters by name (null when missing, unless the collection creates missing ones).</summary>
    public sealed class EffectParameterCollection
    {
        private readonly List<EffectParameter> parameters = new List<EffectParameter>();
        private readonly bool createMissing;

        internal EffectParameterCollection(bool createMissing) { this.createMissing = createMissing; }

        public int Count { get { return parameters.Count; } }

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter found = parameters.Find(p => p.Name == name);
                if (found == null && createMissing)
                    found = Add(new EffectParameter(name, true));
                return found;
            }
        }

        internal EffectParameter Add(EffectParameter parameter)
        {
            parameters.Add(parameter);
            return parameter;
        }
    }
}
