/*
 * Declares an item type with no behavior of its own; its constructor hands the object data and
 * services to the base item unchanged.
 */
using Microsoft.Xna.Framework;

using Tools.ContentObjects.GameObjectsPipeline;
using Tools.GameTypes.GameObjects.Items;

using FreedomQuest.Common.Services;
using FreedomQuest.Common.Items;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.ContentObjects.AnimationPipeline;
using Microsoft.Xna.Framework.Audio;


namespace FreedomQuest.Episode101.Items
{
    class IgnitedDynamite : Item
    {
        public IgnitedDynamite(GameObjectData data, GameServices gameServices) : base(data, gameServices)
        {
        }
    }
}
