// Stand-in for XNA 3.1: DrawableGameComponent.
using System;

namespace Microsoft.Xna.Framework
{
    public class DrawableGameComponent : GameComponent, IDrawable
    {
        bool visible = true;

        public DrawableGameComponent(Game game) : base(game)
        {
        }

        /// <summary>Changing the value calls OnVisibleChanged.</summary>
        public bool Visible
        {
            get { return this.visible; }
            set
            {
                if (this.visible == value)
                    return;
                this.visible = value;
                this.OnVisibleChanged(this, EventArgs.Empty);
            }
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// The body is empty here, unlike XNA, where this method raises the VisibleChanged event.
        /// </summary>
        protected virtual void OnVisibleChanged(object sender, EventArgs args)
        {
        }
    }
}
