using System;
using System.Linq;
using Tools.GameTypes.Story.StoryActions;
using FreedomQuest.Common.Entities;
using SyroZo.UI.Forms;
using SyroZo.GraphicalUI;
using SyroZo.Utilities.Core;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Control;
using SyroZo.Audio;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.UI.InGame;
using FreedomQuest.Common.Services;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Characters.AnimationManagement;

namespace FreedomQuest.Common.Story
{
  /// <summary>
  /// Represents a dialog's runtime state.
  /// </summary>
  class Dialog
  {
    #region Fields

    private GameStateManager gameStateManager;
    private StoryManager storyManager;
    private GameServices gameServices;
    private DialogForm dialogForm;
    private GameObject speakingObject;
    private DialogProperties dialogProperties;
    private Cue dialogSound;

    private IAudioEmitter audioEmitter;
    private float dialogElapsedTime = 0f;
    private bool raiseEnded;

    private bool finished;
    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of <see cref="Dialog"/>.
    /// </summary>
    /// <param name="dialogProperties"></param>
    /// <param name="storyManager"></param>
    public Dialog(DialogProperties dialogProperties, StoryManager storyManager)
    {
      this.dialogProperties = dialogProperties;
      this.storyManager = storyManager;
      this.gameStateManager = storyManager.GameStateManager;
      this.gameServices = storyManager.GameServices;
      this.dialogForm = storyManager.DialogForm;

      // get the speaking object
      speakingObject = GetSpeakingObject(this.dialogProperties, this.gameStateManager);
      // Every dialog needs a speaker to show and, for sound, to place its audio; a missing ID
      // fails here instead of later.
      if (speakingObject == null)
        throw new ApplicationException("There is no object in this scene that has the speaking object ID.");

      // show the dialog on the dialog form
      if (dialogProperties.IsObstructive)
      {
        dialogForm.ShowObstructiveDialog(speakingObject,
          gameServices.UIServices.ContentProvider.GetText(dialogProperties.TextId));
      }
      else
      {
        dialogForm.ShowNonObstructiveDialog(speakingObject,
          gameServices.UIServices.ContentProvider.GetText(dialogProperties.TextId));
      }

      if (speakingObject is Character)
      {
        // sync the character facial expression with the dialog
        (speakingObject as Character).AnimationManager.FacialExpression = dialogProperties.FacialExpression;
        (speakingObject as Character).AnimationManager.IsTalking = true;
      }

      // takes a turn on this dialog
      if (dialogProperties.NumberOfUsageTimes > 0)
        dialogProperties.NumberOfUsageTimes--;

      // apply the changes to other dialogs in the same scene
      foreach (var toggle in dialogProperties.DialogToggles)
      {
        // find the dialog
        DialogProperties dialog =
          gameStateManager.GameWorldState.StoryState.StoryActions[toggle.DialogId] as DialogProperties;

        // apply the change
        dialog.NumberOfUsageTimes = toggle.NewNumberOfUsages;
      }
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets the object that's speaking this dialog.
    /// </summary>
    public GameObject SpeakingObject
    {
      get { return speakingObject; }
    }

    /// <summary>
    /// Gets the dialog properties.
    /// </summary>
    public DialogProperties DialogProperties
    {
      get { return dialogProperties; }
    }

    /// <summary>
    /// Gets the next action that will be run after this dialog.
    /// </summary>
    public StoryActionProperties NextActionProperties
    {
      get
      {
        // Null means no action follows this dialog.
        if (string.IsNullOrEmpty(dialogProperties.NextStoryActionId))
          return null;

        return storyManager.GameStateManager.GameWorldState.StoryState.StoryActions[
          dialogProperties.NextStoryActionId];
      }
    }

    /// <summary>
    /// Gets whether this action has completed.
    /// </summary>
    public bool Finished
    {
      get { return finished; }
    }
    #endregion

    #region Static Methods

    /// <summary>
    /// Gets the game object that has the ID specified in the dialog properties.
    /// </summary>
    /// <param name="dialogProperties"></param>
    /// <param name="gameStateManager"></param>
    /// <returns></returns>
    public static GameObject GetSpeakingObject(DialogProperties dialogProperties, GameStateManager gameStateManager)
    {
      // try getting it from current scene
      GameObject speakingObject = gameStateManager.CurrentScene.Characters[dialogProperties.SpeakingObjectId];

      // if not found
      if (speakingObject == null)
      {
        // try from inventory, object in hand first
        if (gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand != null
          && gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand is Character
          && (gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand as Character).CharacterProperties.Id == dialogProperties.SpeakingObjectId)
        {
          speakingObject = gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand;
        }

        // from inventory
        foreach (GameObject invObj in gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectsInInventory)
        {
          if (invObj is Character
            && (invObj as Character).CharacterProperties.Id == dialogProperties.SpeakingObjectId)
          {
            // found it
            speakingObject = invObj;
            break;
          }
        }

        // from current scene items
        foreach (Item invObj in gameStateManager.CurrentScene.Items)
        {
          if (invObj.ItemProperties.Id == dialogProperties.SpeakingObjectId)
          {
            speakingObject = invObj;
            break;
          }
        }
      }

      return speakingObject;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Updates the dialog.
    /// </summary>
    /// <param name="elapsedTime"></param>
    public void Update(float elapsedTime)
    {
      if (finished)
        return;

      // if first time
      if (dialogElapsedTime == 0f)
      {
        // raise the dialog started event
        storyManager.RaiseDialogStarted(dialogProperties.Id);
      }

      // update elapsed time
      dialogElapsedTime += elapsedTime;

      // if the dialog is not timed, but the sound for it
      if (dialogProperties.DisplayDuration <= 0f && dialogSound == null)
      {
        // build the audio emitter
        if (speakingObject is Character)
          audioEmitter = new CharacterAudioEmitter(speakingObject as Character);
        else
          audioEmitter = new ItemAudioEmitter(speakingObject as Item);
        // play the dialog sound
        dialogSound = gameServices.AudioServices.AudioManager.Play3DCue(dialogProperties.Id,
          audioEmitter);
      }

      // if display duration is over or sound is complete
      if (dialogProperties.DisplayDuration > 0f && dialogElapsedTime >= dialogProperties.DisplayDuration
        || dialogSound != null && (dialogSound.IsDisposed || dialogSound.IsStopped))
      {
        Stop();
        return;
      }

      // if the dialog is obstructive and dismissed by user
      if (dialogProperties.IsObstructive && !dialogForm.ObstructiveDialogVisible)
      {
        Stop();
        return;
      }

      // if the sound is recovering from a pause
      if (dialogSound != null && dialogSound.IsPaused)
      {
        dialogSound.Resume();
      }

      // update the audio emitter
      if (audioEmitter != null)
      {
        if (audioEmitter is CharacterAudioEmitter)
          (audioEmitter as CharacterAudioEmitter).Update();
        else
          (audioEmitter as ItemAudioEmitter).Update();
      }
    }

    /// <summary>
    /// Stops the dialog.
    /// </summary>
    internal void Stop()
    {
      // Stop may be called both from Update and from outside; the finished flag makes every call
      // after the first do nothing.
      if (finished)
        return;

      // if the sound is not stopped yet
      if (dialogSound != null && !dialogSound.IsDisposed && !dialogSound.IsStopped)
      {
        // stop it immediately
        dialogSound.Stop(AudioStopOptions.Immediate);
      }
      // Cleared so a stopped cue is not resumed and nothing else is played on it.
      dialogSound = null;

      // hide the dialog form
      dialogForm.HideDialog();

      if (speakingObject is Character)
      {
        // reset the facial state of the speaker
        (speakingObject as Character).AnimationManager.FacialExpression = FacialExpressions.Normal;
        (speakingObject as Character).AnimationManager.IsTalking = false; 
      }

      finished = true;

      // raise the dialog ended event if not raised
      if (!raiseEnded)
      {
        raiseEnded = true;
        storyManager.RaiseDialogEnded(dialogProperties.Id);
      }
    }
    #endregion

    #region Nested Classes

    /// <summary>
    /// Provides a method to audio manager to attach audio of the owner character.
    /// </summary>
    class CharacterAudioEmitter : IAudioEmitter
    {
      #region Fields

      private Character character;

      private Vector3 forward;
      private Vector3 position;
      private Vector3 velocity;
      #endregion

      #region Constructors

      /// <summary>
      /// Initializes a new instance of <see cref="CharacterAudioEmitter"/>.
      /// </summary>
      /// <param name="character"></param>
      public CharacterAudioEmitter(Character character)
      {
        this.character = character;
      }
      #endregion

      #region Properties

      public Vector3 Forward
      {
        get { return forward; }
      }

      public Vector3 Position
      {
        get { return position; }
      }

      public Vector3 Up
      {
        get { return Vector3.Up; }
      }

      public Vector3 Velocity
      {
        get { return velocity; }
      }
      #endregion

      #region Methods

      /// <summary>
      /// Updates the velocity and position for audio systems.
      /// </summary>
      public void Update()
      {
        // get position, forward vectors and the velocity
        Matrix m = character.WorldTransformation;
        Vector3 scale;
        Quaternion rot;
        Vector3 translation;
        // Decomposing the matrix removes scale, so the forward vector comes only from the
        // rotation; the local +Z axis is taken as the character's facing.
        m.Decompose(out scale, out rot, out translation);
        position = translation;
        forward = Vector3.Normalize(Vector3.Transform(Vector3.UnitZ, rot));
        // Velocity comes from the physics body, presumably for movement effects on the sound.
        velocity = character.PhysicalCharacter.RigidBody.LinearVelocity;
      }
      #endregion
    }

    /// <summary>
    /// Aduio emitter for item, it only provides the position.
    /// </summary>
    class ItemAudioEmitter : IAudioEmitter
    {
      #region Fields

      private Item item;

      private Vector3 position;
      #endregion

      #region Constructors

      /// <summary>
      /// Initializes a new instance of <see cref="ItemAudioEmitter"/>.
      /// </summary>
      /// <param name="item"></param>
      public ItemAudioEmitter(Item item)
      {
        this.item = item;
      }
      #endregion

      #region Properties

      public Vector3 Forward
      {
        get { return Vector3.Forward; }
      }

      public Vector3 Position
      {
        get { return position; }
      }

      public Vector3 Up
      {
        get { return Vector3.Up; }
      }

      public Vector3 Velocity
      {
        get { return Vector3.Zero; }
      }
      #endregion

      #region Methods

      /// <summary>
      /// Updates position vector.
      /// </summary>
      public void Update()
      {
        // Item audio uses the item's usage position, with fixed orientation and zero velocity.
        position = item.ItemUsagePosition;
      }
      #endregion
    }
    #endregion
  }
}
