using System;
using System.Collections.Generic;
using System.Linq;
using SyroZo.UI.Forms;
using SyroZo.GraphicalUI;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Services;
using SyroZo.Utilities.Core;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Control;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Common.UI.InGame
{
  /// <summary>
  /// This form will be displayed when player presses the Inventory button on the keyboard.
  /// </summary>
  class InventoryForm : Form
  {
    #region Fields


    private GameStateManager gameStateManager;
    private GameServices gameServices;
    private bool enabled;
    private bool previousFrameEnableState;

    private InventoryObjectsControl objectsControl;
    private HandStatsControl handStats;
    private ObjectExamineForm objectExamineForm;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of <see cref="InventoryForm"/>.
    /// </summary>
    /// <param name="gameStateManager"></param>
    /// <param name="gameServices"></param>
    public InventoryForm(GameStateManager gameStateManager, GameServices gameServices)
    {
      this.gameStateManager = gameStateManager;
      this.gameServices = gameServices;
      Initialize();
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets whether this form is enabled or not.
    /// </summary>
    public bool Enabled
    {
      get { return enabled; }
      set 
      {
        enabled = value;
        if (enabled)
        {
          // reinitialize the inventory on each enablation
          objectsControl.Objects = gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectsInInventory;
          UpdateHandStat();
        }
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Updates the form based on user input.
    /// </summary>
    /// <param name="elapsedTime"></param>
    protected override void OnUpdate(float elapsedTime)
    {
      // While the examine form is showing, this form skips its whole update, including input and
      // visibility, so keys pressed there cannot also act on the inventory.
      if (objectExamineForm.IsVisible)
      {
        // nothing to update, object examine form is responsible for it.
        return;
      }

      // Visibility follows the enabled flag every frame, so setting Enabled alone is enough to
      // show or hide the form on the next update.
      IsVisible = enabled;

      // nothing to do when form is disabled
      if (!enabled)
      {
        previousFrameEnableState = enabled;
        return;
      }

      // if this form was enabled on previous frame
      if (previousFrameEnableState)
      {
        // and user clicks back
        if (gameServices.InputServices.IsKeyPressed(GameActionKey.Back)
          || gameServices.InputServices.IsKeyPressed(GameActionKey.Inventory))
        {
          // disable from here
          IsVisible = previousFrameEnableState = enabled = false;
          return;
        }
      }

      // if no object in inventory, don't do anything
      if (gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectsInInventory.Count == 0)
      {
        previousFrameEnableState = enabled;
        return;
      }

      // if user wants to use selected element
      if (gameServices.InputServices.IsKeyPressed(GameActionKey.Interaction))
      {
        // if any object is in the hand
        if (gameStateManager.CurrentScene.Characters.PlayerCharacter.ObjectInHandManager.Object != null)
        {
          // put that object back to inventory if possible
          if (gameStateManager.CurrentScene.Characters.PlayerCharacter.ObjectInHandManager.CanBePutIntoInventory)
          {
            gameStateManager.CurrentScene.Characters.PlayerCharacter.ObjectInHandManager.PutBackToInvetory();
          }
          // if the object was not a preset object, inventory object, drop it
          else
          {
            gameStateManager.CurrentScene.Characters.PlayerCharacter.ObjectInHandManager.Drop(
              gameStateManager.CurrentScene, 0f);
          }
        }

        // get the object that's selected
        GameObject objectToUse = objectsControl.Objects[objectsControl.SelectedIndex];

        // remove it from the inventory
        gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectsInInventory.Remove(objectToUse);
        // and put it into hand
        gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand = objectToUse;

        // get the object list again
        objectsControl.Objects = gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectsInInventory;

        UpdateHandStat();

        // disable this form
        IsVisible = enabled = false;
        return;
      }
      // if user wants to examine the selected object
      else if (gameServices.InputServices.IsKeyPressed(GameActionKey.PrimaryItemAction))
      {
        // Hiding and clearing previousFrameEnableState makes the form act as newly opened after
        // the examine form closes, so a held Back key is not read as closing the inventory.
        IsVisible = false;
        previousFrameEnableState = false;
        GameObject obj = objectsControl.Objects[objectsControl.SelectedIndex];
        objectExamineForm.Show(obj);
        return;
      }
      // if user wants to examine the hand item
      else if (handStats.ObjectInHand != null
        && gameServices.InputServices.IsKeyPressed(GameActionKey.SecondaryItemAction))
      {
        IsVisible = false;
        previousFrameEnableState = false;
        GameObject obj = handStats.ObjectInHand;
        objectExamineForm.Show(obj);
        return;
      }

      // refresh the inventory
      objectsControl.Objects = gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectsInInventory;

      // select the next element if wanted
      if (gameServices.InputServices.IsKeyPressed(GameActionKey.UnitRight))
      {
        objectsControl.SelectedIndex++;
      }
      // select the previous element if wanted
      if (gameServices.InputServices.IsKeyPressed(GameActionKey.UnitLeft))
      {
        objectsControl.SelectedIndex--;
      }


      // Recorded last so the next frame can tell whether the form was already open.
      previousFrameEnableState = enabled;
    }

    /// <summary>
    /// Updates the properties of <see cref="handStats"/>.
    /// </summary>
    private void UpdateHandStat()
    {
      // The guide text appears only while something is held, since it refers to examining the hand
      // object.
      handStats.ObjectInHand = gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand;
      if (handStats.ObjectInHand != null)
      {
        // display the guide text
        handStats.TextMessage1 = gameServices.UIServices.ContentProvider.GetGuideText("InventoryExamineInHand");
      }
      else
      {
        handStats.TextMessage1 = null;
      }
      // The second message line is always cleared here.
      handStats.TextMessage2 = null;
    }

    /// <summary>
    /// Initializes this form.
    /// </summary>
    private void Initialize()
    {
      // Positions and sizes below are given for a 1280x720 layout.
      OriginalResolution = new Size(1280, 720);
      Opacity = 1.0f;

      // place the background picture
      GraphicalPictureBox pictureBox = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
      pictureBox.Image = gameServices.UIServices.ContentProvider.GetImage("In-Game/Inventory/Background");
      pictureBox.Anchor = AnchorStyles.Top;
      pictureBox.ZOrder.RelativeValue = 0;
      Controls.Add(pictureBox);

      // create the hand stats control, place it and add it
      handStats = new HandStatsControl(gameServices.GraphicsServices.SceneManager, gameServices.UIServices.ContentProvider);
      handStats.Location = new Vector2(1040, 70);
      handStats.Anchor = AnchorStyles.None;
      handStats.ZOrder.RelativeValue = 1;
      Controls.Add(handStats);

      // create the objects control, place it and add it
      objectsControl = new InventoryObjectsControl(gameServices.GraphicsServices.SceneManager, gameServices.UIServices.ContentProvider);
      objectsControl.Anchor = AnchorStyles.Top;
      objectsControl.ZOrder.RelativeValue = 1;
      Controls.Add(objectsControl);

      // create the object examine form, add it
      objectExamineForm = new ObjectExamineForm(this, gameServices);
      objectExamineForm.ZOrder.RelativeValue = 5;
      objectExamineForm.IsVisible = false;
      gameServices.UIServices.Screen.Forms.Add(objectExamineForm);
    }
    #endregion
  }
}
