#region Using Statements
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace SyroZo.SceneManagement.RenderableNodes
{
    /// <summary>
    /// This class represents a two dimensional element in the scene graph that will be rendered in
    /// the User interface rendering stage.
    /// </summary>
    public abstract class UISceneNode:SceneNode, IRenderable
    {
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sceneManager">The scene manager that this UI object belongs to.</param>
        public UISceneNode(SceneManager sceneManager)
            : base(sceneManager)
        {
            // Every UI node attaches itself to the shared UI parent as soon as it is constructed.
            this.AddToAllUINodesParent();
        } 
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets this object as child of the parent that stores all the UI nodes.
        /// </summary>
        public void AddToAllUINodesParent()
        {
            // Calling this more than once adds the node to Children again.
            GetAllUINodesParent(this.SceneManager).Children.Add(this);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets/Sets the index in which this UI object will be rendered in.
        /// </summary>
        public float ZOrder
        {
            get
            {
                return zOrder;
            }
            set
            {
                zOrder = value;
            }
        }

        /// <summary>
        /// Gets/Sets Wether this UI node will be updated and rendered in this frame.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // The base flag is always updated, even when the local value does not change.
                base.Enabled = value;

                // The local flag defaults to true because the node starts attached.
                if (enabled == value)
                    return;

                enabled = value;
                // Disabling detaches the node from the tree, and re-enabling reattaches it under
                // the shared UI parent.
                if (enabled == true)
                    GetAllUINodesParent(this.SceneManager).Children.Add(this);
                else
                    this.RemoveFromParent();
            }
        }

        /// <summary>
        /// Gets/Sets Wether this UI node will be rendered in the background UI rendering stage.
        /// </summary>
        public bool IsBackgroundUI
        {
            get
            {
                return this.isBackgroundUI;
            }
            set
            {
                this.isBackgroundUI = value;
            }
        }

        /// <summary>
        /// Wether this UI node will be rendered in this frame.
        /// </summary>
        public bool RenderEnabled
        {
            get
            {
                return this.renderEnabled;
            }
            set
            {
                this.renderEnabled = value;
            }
        }

        /// <summary>
        /// Renders this object into the specified working set.
        /// </summary>
        /// <param name="renderingSet">The working set to render this object into.</param>
        /// <returns>The number of polygons rendered.</returns>
        public abstract int Render(IRenderWorkingSet renderingSet);
       

        /// <summary>
        /// Registers the render request with the working set.
        /// </summary>
        /// <param name="renderingSet"></param>
        public virtual void RegisterForRendering(IRenderWorkingSet renderingSet)
        {
            // The pass is fixed when the request is first built. Changing IsBackgroundUI after the
            // first registration has no effect.
            if (this.renderRequest == null)
            {
                if (isBackgroundUI)
                    this.renderRequest = new RenderInstance(this, RenderPass.BackgroundUI, "", null);
                else
                    this.renderRequest = new RenderInstance(this, RenderPass.UI, "", null);
            }

            renderingSet.RegisterForRendering(renderRequest);
        } 
        #endregion

        #region Private Methods
        /// <summary>
        /// Gets the node where all UI nodes in the scene are children of, in other words, the parent that stores
        /// all nodes.
        /// </summary>
        /// <param name="sceneManager">The scene manager that this object belongs to.</param>
        /// <returns>Returns the UI nodes' parent. If it does not exists, this method will automatically create one.
        /// </returns>
        private static SceneNode GetAllUINodesParent(SceneManager sceneManager)
        {
            // The parent is static, so it is recreated under the scene manager that asks for it
            // whenever it belongs to a different manager.
            if (allUINodesParent == null || allUINodesParent.SceneManager != sceneManager)
            {
                allUINodesParent = new SceneNode(sceneManager);
                sceneManager.RootSceneNode.Children.Add(allUINodesParent);
                allUINodesParent.Name = "All UI Nodes' Parent";
            }
            return allUINodesParent;
        }
        #endregion

        #region Private Data Members
        /// <summary>
        /// The index in which this UI object will be rendered in.
        /// </summary>
        private float zOrder;

        /// <summary>
        /// Wether this UI node will be updated and rendered.
        /// </summary>
        private bool enabled = true;

        /// <summary>
        /// Wether this UI will be rendered in background or foreground.
        /// </summary>
        private bool isBackgroundUI;

        /// <summary>
        /// Wether it will render itself into the scene or not.
        /// </summary>
        private bool renderEnabled = true;

        /// <summary>
        /// The render request instance.
        /// </summary>
        private RenderInstance renderRequest;

        /// <summary>
        /// The scene node which all UI nodes in the scene should be children of.
        /// </summary>
        private static SceneNode allUINodesParent;
        #endregion
    }
}
