using System.Collections.Generic;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Story;
using SyroZo.UI.Forms;
using SyroZo.UI.Localization;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using FreedomQuest.Common.Control;

namespace FreedomQuest.Common.UI.InGame
{
    /// <summary>
    /// Game UI form responsible for displaying the dialogs
    /// </summary>
    internal class DialogForm : Form
    {
        #region Variables

        private GameStateManager gameStateManager;
        private GameServices gameServices;

        // Controls
        DialogControl obstructiveDialogControl;
        DialogControl nonObstructiveDialogControl;
        DialogMultiChoiceControl multiChoiceControl;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new <see cref="DialogForm"/> object
        /// </summary>
        /// <param name="gameStateManager">The <see cref="GameStateManager"/> object used by this <see cref="DialogForm"/></param>
        /// <param name="gameServices">The <see cref="GameServices"/> object used by this <see cref="DialogForm"/></param>
        public DialogForm(GameStateManager gameStateManager, GameServices gameServices)
            : base()
        {
            this.gameStateManager = gameStateManager;
            this.gameServices = gameServices;

            // Initialize reads gameServices to build the controls, so both fields must be assigned
            // before this call.
            Initialize();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the multiple choices dialog form
        /// </summary>
        /// <param name="dialogChoices">List of <see cref="DialogChoice"/> to show</param>
        public void ShowMultiChoice(IList<DialogChoice> dialogChoices)
        {
            // Only one kind of dialog is on screen at a time. Showing the multi-choice prompt
            // hides both text dialogs first.
            obstructiveDialogControl.Hide();
            nonObstructiveDialogControl.Hide();
            multiChoiceControl.Show(gameStateManager.CurrentScene.Characters.PlayerCharacter, dialogChoices);
        }

        /// <summary>
        /// Gets the index of the dialog choice selected by the user.
        /// </summary>
        /// <param name="selectedIndex">If user didn't seleact a choice then it will be null.</param>
        /// <returns>True means the user has selected a choice.</returns>
        public bool GetMultiChoiceDialogResults(out int? selectedIndex)
        {
            // Enabled doubles as "prompt still open". While the player is still choosing, no
            // result is reported.
            if (multiChoiceControl.Enabled)
            {
                selectedIndex = null;
                return false;
            }

            // The prompt has been closed, normally by the Interaction key in OnUpdate. The current
            // index is then reported, and every later call reports it again until the prompt is
            // shown anew.
            selectedIndex = multiChoiceControl.SelectedIndex;
            return true;
        }

        /// <summary>
        /// Shows the "Obstructive" dialog form
        /// </summary>
        /// <param name="speakingObject">"Object" involved in dialog</param>
        /// <param name="text">Text to show in dialog</param>
        public void ShowObstructiveDialog(GameObject speakingObject, ILocalizedContent<string> text)
        {
            // Showing a text dialog hides the other two controls, so the multi-choice prompt can't
            // stay open underneath it.
            multiChoiceControl.Hide();
            nonObstructiveDialogControl.Hide();
            obstructiveDialogControl.Show(speakingObject, text);
        }

        /// <summary>
        /// Shows the "Non-Obstructive" dialog form
        /// </summary>
        /// <param name="speakingObject">"Object" involved in dialog</param>
        /// <param name="text">Text to show in dialog</param>
        public void ShowNonObstructiveDialog(GameObject speakingObject, ILocalizedContent<string> text)
        {
            multiChoiceControl.Hide();
            obstructiveDialogControl.Hide();
            nonObstructiveDialogControl.Show(speakingObject, text);
        }

        /// <summary>
        /// Hides the dialog (or dialogs) being shown
        /// </summary>
        public void HideDialog()
        {
            // The multi-choice prompt is not touched here. HideMultiChoiceDialog closes it
            // separately.
            obstructiveDialogControl.Hide();
            nonObstructiveDialogControl.Hide();
        }

        /// <summary>
        /// Hides only the multi choice dialog
        /// </summary>
        internal void HideMultiChoiceDialog()
        {
            multiChoiceControl.Hide();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets whether or not the multi-choice dialog is visible
        /// </summary>
        public bool MultiChoiceVisible
        {
            get
            {
                // Visibility is read from Enabled, the same flag GetMultiChoiceDialogResults uses
                // to decide whether a choice is still pending.
                return multiChoiceControl.Enabled;
            }
        }

        /// <summary>
        /// Gets whether or not the "Obstructive" dialog is visible
        /// </summary>
        public bool ObstructiveDialogVisible
        {
            get
            {
                return obstructiveDialogControl.Enabled;
            }
        }

        /// <summary>
        /// Gets whether or not the "Non-Obstructive" dialog is visible
        /// </summary>
        public bool NonOstructiveDialogVisible
        {
            get
            {
                return nonObstructiveDialogControl.Enabled;
            }
        }
        #endregion

        #region User Interface

        /// <summary>
        /// Initializes <see cref="DialogForm"/>
        /// </summary>
        private void Initialize()
        {
            // All locations below are in 1280x720 layout space.
            OriginalResolution = new Size(1280, 720);

            this.ZOrder.RelativeValue = 1;
            this.Opacity = 1.0f;

            //// Obstructive Dialog - BOTTOM
            obstructiveDialogControl = new DialogControl(gameServices.GraphicsServices.SceneManager, gameServices.UIServices.ContentProvider, true);
            // The control is centred horizontally with its top at y=420. For example, a width of
            // 800 gives x = (1280 - 800) / 2 = 240.
            obstructiveDialogControl.Location = new Vector2((OriginalResolution.Width - obstructiveDialogControl.Size.Width) / 2, 420);
            obstructiveDialogControl.Anchor = AnchorStyles.Center;
            obstructiveDialogControl.ZOrder.RelativeValue = 0;
            Controls.Add(obstructiveDialogControl);

            //// Non Obstructive Dialog - TOP
            nonObstructiveDialogControl = new DialogControl(gameServices.GraphicsServices.SceneManager, gameServices.UIServices.ContentProvider, false);
            // The x offset is taken from the obstructive control's width, and the box sits higher,
            // at y=350.
            nonObstructiveDialogControl.Location = new Vector2((OriginalResolution.Width - obstructiveDialogControl.Size.Width) / 2, 350);
            nonObstructiveDialogControl.Anchor = AnchorStyles.Center;
            // Stacking order is obstructive 0, non-obstructive 1 and multi-choice 2, so the prompt
            // draws on top of both text dialogs.
            nonObstructiveDialogControl.ZOrder.RelativeValue = 1;
            Controls.Add(nonObstructiveDialogControl);

            //// Dialog Multi Choice (dynamic positioning)
            multiChoiceControl = new DialogMultiChoiceControl(gameServices.GraphicsServices.SceneManager, gameServices.UIServices.ContentProvider);
            // No Location is set here; the prompt gets no fixed position in this form.
            multiChoiceControl.Anchor = AnchorStyles.None;
            multiChoiceControl.ZOrder.RelativeValue = 2;
            Controls.Add(multiChoiceControl);
        }

        #endregion

        #region Update

        /// <summary>
        /// Called when the control is supposed to update
        /// </summary>
        /// <param name="elapsedTime">Elapsed time</param>
        protected override void OnUpdate(float elapsedTime)
        {
            // Auto close dialogs during cut scene playback
            if (gameStateManager.CurrentGameState != GameStates.Playing)
            {
                // Dialogs are force-closed in every non-Playing state except EnteringNewScene,
                // where they are left as they are. In all of these states input is ignored and
                // base.OnUpdate is skipped.
                if (gameStateManager.CurrentGameState != GameStates.EnteringNewScene)
                {
                    multiChoiceControl.Hide();
                    nonObstructiveDialogControl.Hide();
                    obstructiveDialogControl.Hide();
                }
                return;
            }

            // change selection in the multi-chioce popup; as for the obstructive dialog, keys are
            // ignored until it is at least half opaque, so the press that opened it picks nothing.
            if (multiChoiceControl.Enabled && multiChoiceControl.Opacity >= 0.5f)
            {
                if (gameServices.InputServices.IsKeyPressed(GameActionKey.UnitDown))
                {
                    // SelectedIndex is changed without range checks here, so any limits are left
                    // to the control.
                    multiChoiceControl.SelectedIndex++;
                }
                if (gameServices.InputServices.IsKeyPressed(GameActionKey.UnitUp))
                {
                    multiChoiceControl.SelectedIndex--;
                }
                if (gameServices.InputServices.IsKeyPressed(GameActionKey.Interaction))
                {
                    // Hiding the prompt is what confirms the choice. After this,
                    // GetMultiChoiceDialogResults returns true.
                    multiChoiceControl.Hide();
                }
            }
            // close obstructive dialog with the interaction key
            else
            {
                // The Interaction key is ignored until the obstructive dialog is at least half
                // opaque.
                if (obstructiveDialogControl.Enabled && obstructiveDialogControl.Opacity >= 0.5f)
                {
                    if (gameServices.InputServices.IsKeyPressed(GameActionKey.Interaction))
                    {
                        obstructiveDialogControl.Hide();
                    }
                }
            }

            // The base update only runs while the game state is Playing.
            base.OnUpdate(elapsedTime);
        }
        #endregion
    }
} 
