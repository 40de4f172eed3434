// Stand-in for XNA 3.1: Gamer, a player profile.
namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        internal Gamer()
        {
        }

        /// <summary>The gamers signed in on this machine (none until Guide.ShowSignIn).</summary>
        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }

        /// <summary>True once the gamer has signed out.</summary>
        public bool IsDisposed { get; internal set; }

        public GamerProfile GetProfile()
        {
            return new GamerProfile();
        }
    }
}
