using SyroZo.UI.Forms;
using FreedomQuest.Common.Services;
using SyroZo.Utilities.Core;
using FreedomQuest.Common.Unlockables;

namespace FreedomQuest.Common.UI.Extras
{
  /// <summary>
  /// This form announces when user unlocks a new artwork.
  /// </summary>
  class ArtworkUnlockedForm : Form
  {
    #region Fields

    private GameServices gameServices;
    private ArtworkUnlockedControl artworkUnlockedControl;
    private bool firstTime = true;
    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of <see cref="ArtworkUnlockedForm"/>.
    /// </summary>
    /// <param name="gameServices"></param>
    public ArtworkUnlockedForm(GameServices gameServices)
    {
      this.gameServices = gameServices;

      Initialize();
    }
    #endregion

    #region Overrides

    protected override void OnUpdate(float elapsedTime)
    {
      base.OnUpdate(elapsedTime);

      // on the first time this form is updated
      if (firstTime)
      {
        firstTime = false;
        // register to be informed when artwork is unlocked
        gameServices.UnlockablesManager.ArtworkUnlocked += OnArtworkUnlocked;
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Initializes this form.
    /// </summary>
    private void Initialize()
    {
      // Reset current resolution to the desired resolution.
      OriginalResolution = new Size(1280, 720);

      // The control starts at 81,250 in the 1280x720 layout set above.
      artworkUnlockedControl = new ArtworkUnlockedControl(gameServices);
      artworkUnlockedControl.Location = new Microsoft.Xna.Framework.Vector2(81, 250);
      artworkUnlockedControl.ZOrder.RelativeValue = 0;
      Controls.Add(artworkUnlockedControl);
    }
    #endregion

    #region Event Handlers

    /// <summary>
    /// Runs when an artwork is unlocked.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnArtworkUnlocked(object sender, ArtworkUnlockedEventArgs e)
    {
      // display the proper message
      artworkUnlockedControl.Show(e.Artwork);
    }

    #endregion
  }
}
