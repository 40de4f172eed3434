// Stand-in for XNA 3.1: GamerServicesComponent; the stand-in guide needs no pumping.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }
}
