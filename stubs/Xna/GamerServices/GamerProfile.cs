// Stand-in for XNA 3.1: GamerProfile.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerProfile
    {
        internal GamerProfile()
        {
        }

        /// <summary>A blank placeholder picture.</summary>
        public Texture2D GamerPicture
        {
            get { return (Texture2D)BlankArt.Create(typeof(Texture2D), null); }
        }
    }
}
