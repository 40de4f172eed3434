/*
 * The XNA game host. It sets a fixed-step 1280x720 window, then builds the game manager and plugs
 * in this episode's entity factory, save and load services, unlockables and credits form. Each
 * Update passes a clamped delta in seconds to the game manager. Draw renders the scene only after
 * at least one Update has run.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using FreedomQuest.Common.Logic;
using FreedomQuest.Common.UI.MainMenu;
using FreedomQuest.Common.Physics;
using FreedomQuest.Episode101.UI;

namespace FreedomQuest.Episode101
{
    public class MyGame : Game
    {
        GraphicsDeviceManager graphics;
        ContentManager content;

        private GameManager gameManager = null;
        private CollisionSoundManager collisionSoundManager = null;
        private bool updateCalled = false;

        public MyGame()
        {
            graphics = new CustomGraphicsDeviceManager(this);
            content = new ContentManager(Services);

            Components.Add(new GamerServicesComponent(this));
        }

        protected override void Initialize()
        {
            Window.AllowUserResizing = true;
            this.IsFixedTimeStep = true;
            graphics.MinimumPixelShaderProfile = ShaderProfile.PS_2_0;
            graphics.MinimumVertexShaderProfile = ShaderProfile.VS_2_0;
            // 10000 ticks is 1 millisecond.
            this.InactiveSleepTime = new TimeSpan(10000); // less relinguishing to give the physics more cpu time.
            graphics.SynchronizeWithVerticalRetrace = true;
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.ApplyChanges();

            gameManager = new GameManager(this, graphics);
            // These are assigned right after GameManager is built and before base.Initialize, so
            // they are in place before XNA initializes the components.
            gameManager.GameEntityFactory = new CustomGameEntityFactory(gameManager.GameServices, gameManager.GameStateManager);
            gameManager.SaveAndLoadServices = new CustomSaveAndLoadServices(gameManager.GameServices, gameManager.GameStateManager);
            gameManager.UnlockableManager = new CustomUnlockablesManager(gameManager.GameServices, gameManager.GameStateManager);
            
            gameManager.GameServices.DiskServices.GameTitle = "Mithra - Episode 1, Chapter 1";

            CustomCreditsForm creditsForm = new CustomCreditsForm(gameManager.GameServices);
            gameManager.GameServices.UIServices.Screen.Forms.Add(creditsForm);
            gameManager.CreditsForm = creditsForm;
            gameManager.GameServices.GraphicsServices.SceneManager.RenderServices.PostEffectRenderer.UseGlowMapping = false;
            
            collisionSoundManager = new CollisionSoundManager(gameManager.GameServices, new CueNameGraph());

            base.Initialize();
        }
        
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Caps the step at 0.04 s so a long stall does not push one huge step into the game; a
            // 0.1 s frame advances the game by only 0.04 s.
            if (elapsedTime > 0.04f)
            {
                elapsedTime = 0.04f;
            }

            gameManager.Update(elapsedTime);

            updateCalled = true;
        }

        protected override void Draw(GameTime gameTime)
        {
            // Until the first Update the game manager has not stepped, so drawing is suppressed
            // rather than rendering the scene before any update.
            if (updateCalled == false)
            {
                SuppressDraw();
            }
            else
            {
                gameManager.GameServices.GraphicsServices.SceneManager.Render();
            }
        }
    }
}
