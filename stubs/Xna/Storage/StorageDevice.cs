// Stand-in for XNA 3.1: StorageDevice, the user's local disk.
namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal StorageDevice()
        {
        }

        public bool IsConnected { get { return true; } }

        /// <summary>Opens (creating if needed) the title's folder; see StorageContainer.Path.</summary>
        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(titleName);
        }
    }
}
