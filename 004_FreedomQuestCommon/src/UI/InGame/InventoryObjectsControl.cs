/*
 * Shows the inventory as a panel of per-object pictures over a background, with guide texts for
 * select, examine and back. Callers assign a new list through Objects, and the setter always
 * stores a fresh copy. OnUpdate spots a change by comparing references and only then reconciles
 * the InventoryObject pictures: it drops those whose game object left, re-clamps the selection,
 * renumbers the survivors and appends pictures for newcomers. Between changes it only updates the
 * existing pictures. The constructor builds all child controls once, and the background image sets
 * the control's Size, which positions them.
 */
namespace FreedomQuest.Common.UI.InGame
{
    using System;
    using System.Collections.Generic;

    using FreedomQuest.Common.Entities;
    using FreedomQuest.Common.UI.Localization;

    using SyroZo.GraphicalUI;
    using SyroZo.SceneManagement;
    using SyroZo.UI;
    using SyroZo.UI.Forms;
    using SyroZo.Utilities.Core;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Represents a collection of inventory objects.
    /// </summary>
    internal class InventoryObjectsControl : CollectionControl
    {
        /// <summary>
        /// The scene manager.
        /// </summary>
        private readonly SceneManager sceneManager;

        /// <summary>
        /// The content provider.
        /// </summary>
        private readonly LocalizedContentProvider contentProvider;

        /// <summary>
        /// The list of game objects to be shown in the inventory.
        /// </summary>
        private List<GameObject> objects = new List<GameObject>();

        /// <summary>
        /// The list of game objects to be shown in the inventory (updated in the previous frame).
        /// </summary>
        private List<GameObject> previousObjects = new List<GameObject>();

        /// <summary>
        /// The pictures of the object.
        /// </summary>
        private List<InventoryObject> objectsPictureBoxs = new List<InventoryObject>();

        /// <summary>
        /// The index of the selected object.
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// The background of the inventory.
        /// </summary>
        private GraphicalPictureBox background;

        /// <summary>
        /// The no objects message text box.
        /// </summary>
        private GraphicalTextBox noObjectsTextBox;

        /// <summary>
        /// The select text box.
        /// </summary>
        private GraphicalTextBox selectTextBox;

        /// <summary>
        /// The examine text box.
        /// </summary>
        private GraphicalTextBox examineTextBox;

        /// <summary>
        /// The back text box.
        /// </summary>
        private GraphicalTextBox backTextBox;

        /// <summary>
        /// Initializes a new instance of the <see cref="InventoryObjectsControl"/> class.
        /// </summary>
        /// <param name="sceneManager">The scene manager.</param>
        /// <param name="contentProvider">The content provider.</param>
        public InventoryObjectsControl(SceneManager sceneManager, LocalizedContentProvider contentProvider)
        {
            this.sceneManager = sceneManager;
            this.contentProvider = contentProvider;

            // Initialize must run after both fields are set, since every child control it creates
            // needs the scene manager or the content provider.
            this.Initialize();
        }

        /// <summary>
        /// Gets or sets the list of game objects to be shown in the inventory.
        /// </summary>
        public List<GameObject> Objects
        {
            get
            {
                return this.objects;
            }

            set
            {
                // Because the list is copied, later edits to the caller's list go unseen until
                // Objects is set again. Each set also yields a new reference, which OnUpdate
                // compares with previousObjects to find a change.
                this.objects = new List<GameObject>(value);
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected object.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }

            set
            {
                // Clamped to 0..Count-1, in that order. With 3 objects, 5 becomes 2 and -1 becomes
                // 0. With no objects any value ends at -1, since the upper clamp runs last.
                this.selectedIndex = value;

                if (this.selectedIndex < 0)
                {
                    this.selectedIndex = 0;
                }

                if (this.selectedIndex > this.objects.Count - 1)
                {
                    this.selectedIndex = this.objects.Count - 1;
                }
            }
        }

        /// <summary>
        /// Gets whether any of the inventory object is in transition.
        /// </summary>
        public bool InTransition
        {
            get
            {
                // True as soon as any picture is in transition; an empty inventory reports false.
                foreach (InventoryObject inventoryObject in this.objectsPictureBoxs)
                {
                    if (inventoryObject.InTransition)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the size of the control.
        /// </summary>
        public override Size Size
        {
            get
            {
                // Size is read from the background image, so it only has a value after Initialize
                // has assigned that image.
                return this.background.Image.Value.Size;
            }
        }

        /// <summary>
        /// Updates the screen.
        /// </summary>
        /// <param name="elapsedTime">The elapsed time in milliseconds.</param>
        protected override void OnUpdate(float elapsedTime)
        {
            // This is reference equality. It holds until Objects is set again, so the reconcile
            // below runs once per assignment, even when the new list has the same contents.
            if (this.objects == this.previousObjects)
            {
                foreach (InventoryObject inventoryObject in this.objectsPictureBoxs)
                {
                    inventoryObject.Update(elapsedTime);
                }

                return;
            }

            // The hints swap. An empty list shows only the no-objects message; otherwise the
            // select and examine hints appear. The back hint is not touched here.
            if (this.objects != null && this.objects.Count > 0)
            {
                this.noObjectsTextBox.IsVisible = false;
                this.selectTextBox.IsVisible = true;
                this.examineTextBox.IsVisible = true;
            }
            else
            {
                this.noObjectsTextBox.IsVisible = true;
                this.selectTextBox.IsVisible = false;
                this.examineTextBox.IsVisible = false;
            }

            // Removals are gathered first because removing from objectsPictureBoxs while looping
            // over it would break the foreach enumerator.
            List<InventoryObject> boxesToBeRemoved = new List<InventoryObject>();

            foreach (InventoryObject box in this.objectsPictureBoxs)
            {
                if (!this.objects.Contains(box.GameObject))
                {
                    boxesToBeRemoved.Add(box);
                }
            }

            foreach (InventoryObject removedBox in boxesToBeRemoved)
            {
                // Each dropped picture gets Remove called on it before it leaves the list.
                removedBox.Remove();
                this.objectsPictureBoxs.Remove(removedBox);
            }

            // Set the selected index again
            this.SelectedIndex = this.selectedIndex;

            // Only the surviving pictures are renumbered, which closes gaps: with pictures 0, 1
            // and 2 and the middle one removed, the rest become 0 and 1. Newcomers are appended
            // after them below.
            for (int i = 0; i < this.objectsPictureBoxs.Count; i++)
            {
                this.objectsPictureBoxs[i].Index = i;
            }

            foreach (GameObject go in this.objects)
            {
                // Newness is judged against previousObjects, so an object found in both the old
                // and new lists keeps its existing picture.
                if (!this.previousObjects.Contains(go))
                {
                    // Each new picture gets this control, the scene manager and its game object.
                    this.objectsPictureBoxs.Add(new InventoryObject(this, this.sceneManager, go));
                }
            }

            foreach (InventoryObject box in this.objectsPictureBoxs)
            {
                // All pictures, new or surviving, are updated on this frame, as on the no-change
                // path.
                box.Update(elapsedTime);
            }

            // Keeps the same reference the setter produced, so the next frame takes the
            // early-return path until Objects is assigned again.
            this.previousObjects = this.objects;
            base.OnUpdate(elapsedTime);
        }

        /// <summary>
        /// Initializes the screen.
        /// </summary>
        private void Initialize()
        {
            // Background
            this.background = new GraphicalPictureBox(this.sceneManager);
            this.background.Image = this.contentProvider.GetImage("In-Game/Inventory/ObjectsBackground");
            // The background sits at relative ZOrder 0, under the message text (1) and the guide
            // hints (2).
            this.background.ZOrder.RelativeValue = 0;
            this.Children.Add(this.background);

            // No Objects Text
            this.noObjectsTextBox = new GraphicalTextBox(this.sceneManager);
            this.noObjectsTextBox.Font = this.contentProvider.GetFont("SmallFont");
            this.noObjectsTextBox.Text = this.contentProvider.GetText("UI_NoObjectsInInventory");
            this.noObjectsTextBox.TextAreaSize = new Size(250, 200);
            // Centers the 250 by 200 text area on the background. With a 600-wide image, the x
            // position is (600 - 250) / 2 = 175.
            this.noObjectsTextBox.Location = new Vector2((this.background.Image.Value.Size.Width - 250) / 2, (this.background.Image.Value.Size.Height - 200) / 2);
            this.noObjectsTextBox.Anchor = AnchorStyles.None;
            this.noObjectsTextBox.ZOrder.RelativeValue = 1;
            this.noObjectsTextBox.IsVisible = true;
            this.noObjectsTextBox.Format.LineAlignment = TextAlignment.Near;
            this.noObjectsTextBox.Format.VerticalAlignment = TextAlignment.Near;
            this.noObjectsTextBox.Color = Color.White;
            this.noObjectsTextBox.Format.ShadowColor = new Color(0, 0, 0, 128);

            this.Children.Add(this.noObjectsTextBox);

            // Select Text
            this.selectTextBox = new GraphicalTextBox(this.sceneManager);
            this.selectTextBox.Font = this.contentProvider.GetFont("SmallFont");
            this.selectTextBox.Text = this.contentProvider.GetGuideText("InventorySelect");
            this.selectTextBox.Anchor = AnchorStyles.None;
            this.selectTextBox.ZOrder.RelativeValue = 2;
            // This position reads this.Size, which comes from the background image, so the
            // background must be created first. The select hint sits at the bottom edge, just left
            // of center.
            this.selectTextBox.Location = new Vector2(this.Size.Width / 2 - 30, this.Size.Height);
            this.selectTextBox.TextAreaSize = new Size(200, 50);
            this.selectTextBox.Format.LineAlignment = TextAlignment.Far;
            this.selectTextBox.Format.VerticalAlignment = TextAlignment.Near;
            this.selectTextBox.Format.ShadowColor = new Color(0, 0, 0, 128);
            this.selectTextBox.Color = Color.White;
            this.Children.Add(this.selectTextBox);

            // Back Text Box
            this.backTextBox = new GraphicalTextBox(this.sceneManager);
            this.backTextBox.Font = this.contentProvider.GetFont("SmallFont");
            this.backTextBox.Text = this.contentProvider.GetGuideText("InventoryBack");
            this.backTextBox.Anchor = AnchorStyles.None;
            this.backTextBox.ZOrder.RelativeValue = 2;
            // The back hint starts 140 right of center. The examine hint below ends 140 left of
            // center, because its 200-wide area starts at center minus 340, so the two mirror each
            // other.
            this.backTextBox.Location = new Vector2(this.Size.Width / 2 + 140, this.Size.Height - 72);
            this.backTextBox.TextAreaSize = new Size(200, 50);
            this.backTextBox.Format.LineAlignment = TextAlignment.Far;
            this.backTextBox.Format.VerticalAlignment = TextAlignment.Near;
            this.backTextBox.Format.ShadowColor = new Color(0, 0, 0, 128);
            this.backTextBox.Color = Color.White;
            this.Children.Add(this.backTextBox);

            // Examine Text Box
            this.examineTextBox = new GraphicalTextBox(this.sceneManager);
            this.examineTextBox.Font = this.contentProvider.GetFont("SmallFont");
            this.examineTextBox.Text = this.contentProvider.GetGuideText("InventoryExamine");
            this.examineTextBox.Anchor = AnchorStyles.None;
            this.examineTextBox.ZOrder.RelativeValue = 2;
            // The examine hint sits near the top, 22 down, while the back hint sits 72 above the
            // bottom edge.
            this.examineTextBox.Location = new Vector2(this.Size.Width / 2 - 140 - 200, 22);
            this.examineTextBox.TextAreaSize = new Size(200, 50);
            this.examineTextBox.Format.LineAlignment = TextAlignment.Center;
            this.examineTextBox.Format.VerticalAlignment = TextAlignment.Near;
            this.examineTextBox.Format.ShadowColor = new Color(0, 0, 0, 128);
            this.examineTextBox.Color = Color.White;
            this.Children.Add(this.examineTextBox);
        }
    }
}
