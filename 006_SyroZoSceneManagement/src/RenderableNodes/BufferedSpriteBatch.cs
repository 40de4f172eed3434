using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.UI;

namespace SyroZo.SceneManagement.RenderableNodes
{
    /// <summary>
    /// Records draws so they can be replayed on another sprite batch, e.g. laid-out text drawn
    /// every frame without laying it out again.
    /// </summary>
    public class BufferedSpriteBatch : ISpriteBatch
    {
        List<Sprite> sprites = new List<Sprite>();

        /// <summary>
        /// Forgets the recorded draws.
        /// </summary>
        public void Reset()
        {
            sprites.Clear();
        }

        /// <summary>
        /// Records a draw.
        /// </summary>
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
            Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            sprites.Add(new Sprite
            {
                Texture = texture, Position = position, SourceRectangle = sourceRectangle, Color = color,
                Rotation = rotation, Origin = origin, Scale = scale, Effects = effects, LayerDepth = layerDepth
            });
        }

        /// <summary>
        /// Replays the recorded draws, in order, on a sprite batch.
        /// </summary>
        public void Run(ISpriteBatch spriteBatch)
        {
            foreach (Sprite sprite in sprites)
            {
                spriteBatch.Draw(sprite.Texture, sprite.Position, sprite.SourceRectangle, sprite.Color, sprite.Rotation,
                    sprite.Origin, sprite.Scale, sprite.Effects, sprite.LayerDepth);
            }
        }

        /// <summary>
        /// The arguments of one draw.
        /// </summary>
        struct Sprite
        {
            public Texture2D Texture;
            public Vector2 Position;
            public Rectangle? SourceRectangle;
            public Color Color;
            public float Rotation;
            public Vector2 Origin;
            public Vector2 Scale;
            public SpriteEffects Effects;
            public float LayerDepth;
        }
    }
}
