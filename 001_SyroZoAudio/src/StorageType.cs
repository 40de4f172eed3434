#region Using
#endregion

namespace SyroZo.Audio
{
    /// <summary>
    /// Chooses the sector size used for streaming buffers: 512 bytes for Hdd and 2048 for Dvd.
    /// </summary>
    public enum StorageType
    {
        /// <summary>
        /// The hdd
        /// </summary>
        Hdd,
        /// <summary>
        /// The DVD
        /// </summary>
        Dvd,
    }
}
