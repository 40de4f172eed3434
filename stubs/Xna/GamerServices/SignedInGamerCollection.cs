// Stand-in for XNA 3.1: SignedInGamerCollection.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public sealed class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection() : base(new List<SignedInGamer>())
        {
        }

        /// <summary>The gamer signed in on the pad, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == index)
                        return gamer;
                }
                return null;
            }
        }

        internal void Add(SignedInGamer gamer)
        {
            this.Items.Add(gamer);
        }

        internal void Remove(SignedInGamer gamer)
        {
            this.Items.Remove(gamer);
        }
    }
}
