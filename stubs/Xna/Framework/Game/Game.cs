// Stand-in for XNA 3.1: Game, the frame loop (no window; fixed step without sleeping).
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.Xna.Framework
{
    /// <summary>Runs Initialize once, then Update and Draw per frame until Exit is called.</summary>
    public class Game : IDisposable
    {
        static readonly TimeSpan fixedStep = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        readonly Stopwatch clock = new Stopwatch();
        TimeSpan lastRealTime;
        bool started, componentsInitialized, exiting, suppressDraw;

        public Game()
        {
            this.Services = new GameServiceContainer();
            this.Components = new GameComponentCollection();
            this.Components.Added = this.OnComponentAdded;
            this.Window = new GameWindow();
            this.IsFixedTimeStep = true;
        }

        public GameComponentCollection Components { get; private set; }
        public GameServiceContainer Services { get; private set; }
        public GameWindow Window { get; private set; }
        /// <summary>Always true: there is no window to lose focus.</summary>
        public bool IsActive { get { return true; } }
        /// <summary>When true each frame advances 1/60 s of game time; otherwise the real time since the last frame.</summary>
        public bool IsFixedTimeStep { get; set; }
        public TimeSpan InactiveSleepTime { get; set; }

        /// <summary>Initializes, then runs frames until Exit is called.</summary>
        public void Run()
        {
            this.StartUp();
            while (!this.exiting)
                this.Tick();
        }

        /// <summary>Runs one frame (initializing first if needed): Update, then Draw unless suppressed.</summary>
        public void Tick()
        {
            this.StartUp();
            TimeSpan realTime = this.clock.Elapsed;
            TimeSpan elapsedReal = realTime - this.lastRealTime;
            this.lastRealTime = realTime;
            GameTime gameTime = new GameTime(this.IsFixedTimeStep ? fixedStep : elapsedReal);
            this.Update(gameTime);
            if (this.suppressDraw)
                this.suppressDraw = false;
            else
                this.Draw(gameTime);
        }

        /// <summary>Ends Run after the current frame.</summary>
        public void Exit()
        {
            this.exiting = true;
        }

        /// <summary>Skips the next Draw.</summary>
        public void SuppressDraw()
        {
            this.suppressDraw = true;
        }

        /// <summary>Initializes the components present.</summary>
        protected virtual void Initialize()
        {
            foreach (IGameComponent component in new List<IGameComponent>(this.Components))
                component.Initialize();
            this.componentsInitialized = true;
        }

        /// <summary>Updates the enabled components.</summary>
        protected virtual void Update(GameTime gameTime)
        {
            foreach (IGameComponent component in new List<IGameComponent>(this.Components))
            {
                IUpdateable updateable = component as IUpdateable;
                if (updateable != null && updateable.Enabled)
                    updateable.Update(gameTime);
            }
        }

        /// <summary>Draws the visible components.</summary>
        protected virtual void Draw(GameTime gameTime)
        {
            foreach (IGameComponent component in new List<IGameComponent>(this.Components))
            {
                IDrawable drawable = component as IDrawable;
                if (drawable != null && drawable.Visible)
                    drawable.Draw(gameTime);
            }
        }

        /// <summary>Nothing to release: there is no window or device behind the game.</summary>
        public void Dispose()
        {
        }

        void StartUp()
        {
            if (this.started)
                return;
            this.started = true;
            GraphicsDeviceManager graphics = this.Services.GetService(typeof(Graphics.IGraphicsDeviceService)) as GraphicsDeviceManager;
            if (graphics != null)
                graphics.CreateDevice();
            this.Initialize();
            this.clock.Start();
        }

        void OnComponentAdded(IGameComponent component)
        {
            // Components added after the game has initialized its components are initialized at once.
            if (this.componentsInitialized)
                component.Initialize();
        }
    }
}
