using FreedomQuest.Common.Services;
using Microsoft.Xna.Framework.Audio;

namespace FreedomQuest.Common.UI.MainMenu
{
	/// <summary>
	/// Handles the main menu musics.
	/// </summary>
	class MainMenuMusicPlayer
	{
		#region Fields
		private AudioServices audioServices;
		private Cue mainMenuMusicCue;
		/// <summary>
		/// Seconds left before the cue is played again; it starts at 0, so the first update plays
		/// at once.
		/// </summary>
		private float timeBeforePlayingNextTrack;
		#endregion Fields

		#region Constructors
		/// <summary>
		/// Initializes this music player.
		/// </summary>
		public MainMenuMusicPlayer(AudioServices audioServices)
		{
			this.audioServices = audioServices;
		}
		#endregion Constructors

		#region Methods
		/// <summary>
		/// Update the players logic.
		/// </summary>
		/// <param name="elapsedTime">Elapsed time since last update.</param>
		public void Update(float elapsedTime)
		{
			// If the current track is stopped, then wait for 5 seconds and play another track.
			if (mainMenuMusicCue == null)
			{
				timeBeforePlayingNextTrack -= elapsedTime;
				if (timeBeforePlayingNextTrack <= 0)
				{
					mainMenuMusicCue = audioServices.AudioManager.PlayCue("Music - Menu");
				}
			}

			if (mainMenuMusicCue != null)
			{
				// A finished or disposed cue is dropped and the track restarts after a 5 second
				// gap.
				if (mainMenuMusicCue.IsDisposed ||
					mainMenuMusicCue.IsStopped)
				{
					mainMenuMusicCue = null;
					timeBeforePlayingNextTrack = 5;
				}
				else
				{
					// Resume the music if it was paused.
					if (mainMenuMusicCue.IsPaused)
					{
						mainMenuMusicCue.Resume();
					}
				}
			}
		}
		#endregion Methods
	}
}
