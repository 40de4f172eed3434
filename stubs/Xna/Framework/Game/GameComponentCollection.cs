// Stand-in for XNA 3.1: GameComponentCollection.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework
{
    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        /// <summary>Set by the owning game, told of each added component.</summary>
        internal Action<IGameComponent> Added;

        protected override void InsertItem(int index, IGameComponent item)
        {
            base.InsertItem(index, item);
            if (this.Added != null)
                this.Added(item);
        }
    }
}
