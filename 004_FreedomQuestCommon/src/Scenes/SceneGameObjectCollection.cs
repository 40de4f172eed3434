namespace FreedomQuest.Common.Scenes
{
    using FreedomQuest.Common.Entities;
    using FreedomQuest.Common.Navigation;

    /// <summary>
    /// A collection of scene game objects.
    /// </summary>
    public class SceneGameObjectCollection : SceneEntityCollection<SceneGameObject>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SceneGameObjectCollection"/> class.
        /// </summary>
        /// <param name="owner">
        /// The owner game object.
        /// </param>
        internal SceneGameObjectCollection(Scene owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the <see cref="SceneGameObject"/> with the specified id.
        /// </summary>
        /// <value>
        /// The <see cref="SceneGameObject"/>.
        /// </value>
        public SceneGameObject this[string id]
        {
            get
            {
                // This is a linear search, and the first item with a matching id wins. If nothing
                // matches, null is returned and no exception is thrown.
                foreach (var item in this)
                {
                    if (item.ItemProperties.Id == id)
                    {
                        return item;
                    }
                }

                return null;
            }
        }
    }
}
