/*
 * Collects up to four usable dialog topics for an NPC, adds a fixed "never mind" entry at the end
 * and shows them all through the story manager's dialog form as soon as it is constructed. The
 * owner then calls Update each frame. Once the form reports a picked index, Update stores the
 * matching topic, or null for the last entry, and sets Finished. Close hides the form and finishes
 * without a choice, so SelectedDialog stays null unless a pick was made first.
 */
using System.Collections.Generic;
using FreedomQuest.Common.UI.InGame;
using Tools.GameTypes.Story.StoryActions;

namespace FreedomQuest.Common.Story
{
    /// <summary>
    /// Represents a Multi Choice dialog used by NPCs to ask player for multiple
    /// topics to talk about.
    /// </summary>
    class MultiChoiceDialog
    {
        #region Members
        private StoryManager storyManager;
        private List<DialogProperties> dialogChoices = new List<DialogProperties>();
        /// <summary>
        /// Once true, Update stops polling the form. A pick or Close sets it.
        /// </summary>
        private bool finished;
        /// <summary>
        /// A null value after Finished means no topic: either the closing entry was picked or Close
        /// was called.
        /// </summary>
        private DialogProperties selectedDialog;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dialogChoices">Available choices.</param>
        /// <param name="storyManager">Story manager.</param>
        public MultiChoiceDialog(List<DialogProperties> dialogChoices, StoryManager storyManager)
        {
            this.storyManager = storyManager;
            foreach (DialogProperties dialog in dialogChoices)
            {
                // The cap is checked before validity, so once four valid topics are kept the rest
                // are skipped. The list shown therefore holds at most five entries.
                if (this.dialogChoices.Count >= 4)
                {
                    break;
                }
                if (IsValid(dialog))
                {
                    this.dialogChoices.Add(dialog);
                }
            }
            // The closing entry is added last even when no topic passed, so Update can treat the
            // final index as "no topic".
            DialogProperties dialogProperties = new DialogProperties();
            dialogProperties.Id = "";
            dialogProperties.TextId = "Dialog_NeverMind";
            dialogProperties.ShortTextId = "Dialog_NeverMind";
            this.dialogChoices.Add(dialogProperties);
            ShowDialog();
        } 
        #endregion

        public void Update(float elapsedTime)
        {
            if(finished)
            {
                return;
            }
            int? selectedDialogIndex;
            if (storyManager.DialogForm.GetMultiChoiceDialogResults(out selectedDialogIndex) == true)
            {
                // Example: with three kept topics the list holds four entries, so index 3 gives
                // null and indices 0 to 2 give those topics.
                if (selectedDialogIndex.Value == dialogChoices.Count - 1)
                {
                    this.selectedDialog = null;
                }
                else
                {
                    this.selectedDialog = dialogChoices[selectedDialogIndex.Value];
                }
                finished = true;
            }
        }


        #region Methods
        /// <summary>
        /// Closes the dialog without doing anything.
        /// </summary>
        public void Close()
        {
            storyManager.DialogForm.HideMultiChoiceDialog();
            finished = true;
        }
        #endregion


        #region Properties
        /// <summary>
        /// Indicates if the dialog is finished and needs to be removed (after player pressed
        /// a dialog choice or timeout exceeded).
        /// </summary>
        public bool Finished
        {
            get
            {
                return finished;
            }
        }

        /// <summary>
        /// Gets the selected dialog. Can only be called when "Finished" is true.
        /// </summary>
        public DialogProperties SelectedDialog
        {
            get { return selectedDialog; }
        }
        #endregion

        #region Private Methods

        private bool IsValid(DialogProperties dialogChoice)
        {
            // Only a usage count of exactly zero hides the topic. Any other value, including a
            // negative one, passes this check.
            if (dialogChoice.NumberOfUsageTimes == 0)
            {
                return false;
            }
            
            // An empty scene list means any scene. Otherwise the current scene id is upper-cased
            // before the lookup, so stored ids have to match that upper-case form.
            if (dialogChoice.AvailableSceneIds.Count > 0 && (dialogChoice.AvailableSceneIds.Contains(storyManager.GameStateManager.CurrentScene.Id.ToUpper()) == false))
            {
                return false;
            }
            return true;
        }


        private void ShowDialog()
        {
            List<DialogChoice> choices = new List<DialogChoice>();
            foreach (DialogProperties dialogChoice in dialogChoices)
            {
                // Order is kept, so each index the form reports lines up with the same index in
                // dialogChoices.
                choices.Add(new DialogChoice(dialogChoice, storyManager.GameServices.UIServices.ContentProvider));
            }
            storyManager.DialogForm.ShowMultiChoice(choices);
        }


        #endregion

    }
}
