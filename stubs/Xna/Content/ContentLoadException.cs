// Stand-in for XNA 3.1: ContentLoadException, thrown when an asset cannot be loaded.
using System;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message)
        {
        }
    }
}
