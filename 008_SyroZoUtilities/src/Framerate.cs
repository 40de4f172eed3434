/*
 * Measures frames per second and shows the result in the game window title. Draw counts frames,
 * and Update divides that count by the real time measured with a Stopwatch once more than one
 * second has built up. The title is reset to the text captured in the constructor whenever the
 * component is disabled or hidden.
 */
using System.Diagnostics;
using Microsoft.Xna.Framework;
using System;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.Utilities
{	
	public class Framerate : DrawableGameComponent 
	{
		double fps;
		float elapsedRealTime;
		string gameWindowTitle;
		
		public double CurrentFramerate 
		{
			get { return this.fps; }
		}
		
		private Stopwatch watch = new Stopwatch();
		
		public Framerate(Game game) : base(game) 
		{
			gameWindowTitle = game.Window.Title;
			watch.Start();
		}
		
		public override void Initialize()
		{
			base.Initialize();
		}
		
		double lastTime;
		float framecount;
		
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		    if (!this.Enabled) {
				return;
			}
			
			float elapsedRealSeconds;
			// Real time comes from the Stopwatch, not from gameTime. lastTime is not advanced
			// while the component is disabled, so the first interval after it is enabled again
			// includes the disabled time.
			elapsedRealSeconds = (float)(this.watch.Elapsed.TotalSeconds - lastTime);
			lastTime = this.watch.Elapsed.TotalSeconds;
			this.elapsedRealTime += elapsedRealSeconds;
			if (elapsedRealTime > 1.0f)
			{
				// For example, 61 draws over 1.02 seconds give about 59.8.
				this.fps = framecount / elapsedRealTime;
				elapsedRealTime = 0f;
				framecount = 0f;
			}
		}
		
		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			// Drawn frames are counted even while disabled, so the first reading after
			// re-enabling includes them.
			framecount++;
			if (!this.Visible || !this.Enabled) {
				return;
			}
			
			Game.Window.Title = gameWindowTitle + " FPS: " + fps.ToString("F");
		}
		
		protected override void OnEnabledChanged(object sender, EventArgs args) 
		{
			if (!this.Enabled) {
				Game.Window.Title = gameWindowTitle;
			}
			base.OnEnabledChanged(sender, args);
		}
		
		protected override void OnVisibleChanged(object sender, EventArgs args) 
		{
			if (!this.Visible) {
				Game.Window.Title = gameWindowTitle;
			}
			base.OnVisibleChanged(sender, args);
		}
	}
}
