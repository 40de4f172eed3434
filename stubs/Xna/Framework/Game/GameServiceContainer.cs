// Stand-in for XNA 3.1: GameServiceContainer, the game's services by type.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    public class GameServiceContainer : IServiceProvider
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type type, object provider)
        {
            this.services.Add(type, provider);
        }

        /// <summary>Returns the service of the type, or null.</summary>
        public object GetService(Type type)
        {
            object provider;
            return this.services.TryGetValue(type, out provider) ? provider : null;
        }
    }
}
