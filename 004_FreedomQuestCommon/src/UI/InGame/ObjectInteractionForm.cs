/*
 * Shows a prompt near the bottom of the screen for whatever world object the navigation manager
 * currently offers for interaction. Each update checks the game state and the current
 * interactions, then shows exactly one of two controls, or neither. The second control is used
 * when the player is about to use the object in hand on another object, and the first is used
 * otherwise. Both controls are created once in Initialize and are only shown or hidden afterwards.
 */
#region Using Statements
using System;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.Services;
using SyroZo.GraphicalUI;
using SyroZo.UI.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace FreedomQuest.Common.UI.InGame
{
    /// <summary>
    /// The form used to display an interaction for an <see cref="EntityWorldInteraction"/>.
    /// </summary>
    class ObjectInteractionForm : Form
    {
        #region Fields

        GameStateManager gameStateManager;
        GameServices gameServices;

        ObjectInteractionControl1 control1;
        ObjectInteractionControl2 control2;
        
        #endregion

        #region Initializations

        public ObjectInteractionForm(GameStateManager gameStateManager, GameServices gameServices)
            : base()
        {
            // Both services must be stored before Initialize, which reads gameServices to build
            // the controls.
            this.gameStateManager = gameStateManager;
            this.gameServices = gameServices;
            Initialize();
        }

        #endregion

        #region Udpate

        protected override void OnUpdate(float elapsedTime)
        {
            // Outside the Playing state, or with no world interaction, both controls are hidden in
            // the else branch below.
            if(gameStateManager.CurrentGameState == GameStates.Playing && 
               gameStateManager.NavigationManager.WorldInteraction != null)
            {
                // Object in hand
                if (gameStateManager.NavigationManager.PrimaryItemInteraction != null &&
                    gameStateManager.NavigationManager.PrimaryItemInteraction.Interaction == Interactions.UseObjectInHandOnAnother)
                {
                    // The two-object prompt also reads the object held by the current scene's
                    // player character and a guide text from the content provider.
                    control2.Show(
                        gameStateManager.NavigationManager.WorldInteraction.ObjectInWorld,
                        gameStateManager.NavigationManager.WorldInteraction.Text,
                        gameStateManager.CurrentScene.Characters.PlayerCharacter.ObjectInHandManager.Object,
                        gameServices.UIServices.ContentProvider.GetGuideText("UseObjectInHand2"));
                    // Hiding the other control keeps at most one prompt on screen per frame.
                    control1.Hide();
                }
                else
                {
                    control1.Show(
                        gameStateManager.NavigationManager.WorldInteraction.ObjectInWorld,
                        gameStateManager.NavigationManager.WorldInteraction.Text);
                    control2.Hide();
                }
            }
            else
            {
                control1.Hide();
                control2.Hide();
            }

            base.OnUpdate(elapsedTime);
        }
        #endregion

        #region Initialization

        void Initialize()
        {
            // The locations below are in this 1280 x 720 reference space: x = 640 is the
            // horizontal centre, and both controls are anchored to the bottom edge.
            OriginalResolution = new SyroZo.Utilities.Core.Size(1280, 720);
            
            // Interaction control
            control1 = new ObjectInteractionControl1(gameServices.GraphicsServices.SceneManager, gameServices.UIServices.ContentProvider);
            control1.Location = new Vector2(640f, 598f);
            control1.Anchor = AnchorStyles.Bottom;
            Controls.Add(control1);
            
            // Interaction control
            control2 = new ObjectInteractionControl2(gameServices.GraphicsServices.SceneManager, gameServices.UIServices.ContentProvider);
            // control2 sits 41 units above control1 (557 against 598).
            control2.Location = new Vector2(640f, 557f);
            control2.Anchor = AnchorStyles.Bottom;
            Controls.Add(control2);
        }
        #endregion
    }
}
