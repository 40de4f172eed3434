// Stand-in for XNA 3.1: GameComponent.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameComponent : IGameComponent, IUpdateable
    {
        bool enabled = true;

        public GameComponent(Game game)
        {
            this.Game = game;
        }

        public Game Game { get; private set; }

        /// <summary>Changing the value calls OnEnabledChanged.</summary>
        public bool Enabled
        {
            get { return this.enabled; }
            set
            {
                if (this.enabled == value)
                    return;
                this.enabled = value;
                this.OnEnabledChanged(this, EventArgs.Empty);
            }
        }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// The body is empty here, unlike XNA, where this method raises the EnabledChanged event.
        /// </summary>
        protected virtual void OnEnabledChanged(object sender, EventArgs args)
        {
        }
    }
}
