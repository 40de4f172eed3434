// Stand-in for XNA 3.1: GamerPrivileges.
namespace Microsoft.Xna.Framework.GamerServices
{
    public sealed class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        /// <summary>True: the buy option is offered (Guide.ShowMarketplace buys nothing).</summary>
        public bool AllowPurchaseContent { get { return true; } }
    }
}
