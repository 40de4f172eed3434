using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;

namespace Tools.ContentObjects.GameObjectsPipeline
{
    /// <summary>
    /// The properties of a game object that is an item.
    /// </summary>
    public class ItemPropertiesData
    {
        private ItemInteractionProperties interactionProperties = new ItemInteractionProperties();

        /// <summary>
        /// Gets or sets the id of the item.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the string table id of the comment shown when the item is examined.
        /// </summary>
        public string CommentId { get; set; }

        /// <summary>
        /// Gets or sets the asset name of the thumbnail.
        /// </summary>
        public string ThumbnailImageName { get; set; }

        /// <summary>
        /// Gets or sets the thumbnail, loaded by <see cref="GameObjectData.LoadContent"/>.
        /// </summary>
        [XmlIgnore]
        public Texture2D ThumbnailImage { get; set; }

        /// <summary>
        /// Gets or sets what the player can do with the item.
        /// </summary>
        public ItemInteractionProperties InteractionProperties
        {
            get { return this.interactionProperties; }
            set { this.interactionProperties = value; }
        }
    }
}
