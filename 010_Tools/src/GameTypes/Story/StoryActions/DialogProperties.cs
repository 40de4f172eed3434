using System.Collections.Generic;
using FreedomQuest.Common.Characters.AnimationManagement;

namespace Tools.GameTypes.Story.StoryActions
{
    /// <summary>
    /// A line said by a character or an object.
    /// </summary>
    public class DialogProperties : StoryActionProperties
    {
        private int numberOfUsageTimes = -1;
        private List<string> availableSceneIds = new List<string>();
        private List<DialogToggle> dialogToggles = new List<DialogToggle>();

        /// <summary>
        /// Gets or sets the string table id of the full text.
        /// </summary>
        public string TextId { get; set; }

        /// <summary>
        /// Gets or sets the string table id of the text shown as a choice; empty to use the full text.
        /// </summary>
        public string ShortTextId { get; set; }

        /// <summary>
        /// Gets or sets the id of the character or item that speaks.
        /// </summary>
        public string SpeakingObjectId { get; set; }

        /// <summary>
        /// Gets or sets whether the dialog stops play until the player dismisses it.
        /// </summary>
        public bool IsObstructive { get; set; }

        /// <summary>
        /// Gets or sets the seconds the text stays; 0 or less to last as long as its voice.
        /// </summary>
        public float DisplayDuration { get; set; }

        /// <summary>
        /// Gets or sets how often the dialog can still be played; -1 is unlimited, 0 is used up.
        /// </summary>
        public int NumberOfUsageTimes
        {
            get { return this.numberOfUsageTimes; }
            set { this.numberOfUsageTimes = value; }
        }

        /// <summary>
        /// Gets the upper-case ids of the scenes the dialog can play in; none means every scene.
        /// </summary>
        public List<string> AvailableSceneIds
        {
            get { return this.availableSceneIds; }
            set { this.availableSceneIds = value; }
        }

        /// <summary>
        /// Gets the changes to other dialogs made when this one plays.
        /// </summary>
        public List<DialogToggle> DialogToggles
        {
            get { return this.dialogToggles; }
            set { this.dialogToggles = value; }
        }

        /// <summary>
        /// Gets or sets the face the speaking character makes.
        /// </summary>
        public FacialExpressions FacialExpression { get; set; }
    }
}
