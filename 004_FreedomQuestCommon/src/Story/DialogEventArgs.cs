using System;

namespace FreedomQuest.Common.Story
{
	/// <summary>
	/// Event arguments used to bubble "OnShowDialog" event towards children.
	/// It contains all the information that is needed to display a typical dialog.
	/// </summary>
	public class DialogEventArgs : EventArgs
	{
		/// <summary>
		/// The id is fixed at construction, so handlers cannot change it while the event bubbles to
		/// children.
		/// </summary>
		string dialogId;

		/// <summary>
		///  Initializes a new instance of the  <see cref="DialogEventArgs"/> class.
		/// </summary>
		/// <param name="dialogId">The dialog identifier.</param>
		public DialogEventArgs(string dialogId)
		{
			// A null or empty id is stored as given.
			this.dialogId = dialogId;
		}

		/// <summary>
		/// Gets the identifier used to lookup dialog messages for the specific
		/// dialog in the custom text data form.
		/// </summary>
		public string DialogId
		{
			get { return dialogId; }
		}
	}
}
