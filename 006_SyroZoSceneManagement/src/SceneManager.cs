namespace SyroZo.SceneManagement
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SyroZo.SceneManagement.RenderManagement;
    using SyroZo.Utilities.Core;


    /// <summary>
    /// SceneManager contains a hierarchical set of scene nodes. 
    /// Manages the rendering of all thiss scene's contents to the render target.
    /// 
    /// The actual rendering of a given frame is performed when you called the
    /// SceneManager.Render method. A scene graph is a hierarchy of scene
    /// nodes. The basic render set proceeds as follows:
    ///     - WorldMatrix goes for all nodes
    ///     - Update on nodes which implements IAnimated
    ///     - PreRender only on the nodes which implements IRenderable
    ///     - Mark all IRenderables which are within view
    ///         Inside the render set processing:
    ///             - PreProcess
    ///             - Process
    ///             - PostProcess
    ///     - Render all visible objects
    ///     - Discard all objects which were flagged for Discard
    /// 
    /// RenderSet: Render methos renders current frame and also
    /// delete the removed/discarded objects.
    /// 
    /// The local transformation of a node is relative to its parent, except for those
    /// attached directly to the root node, which are in absolute world co-ordinates 
    /// already, and are transformed after transforming all other objects. World 
    /// transformation is relative to its the WorldRooNode.
    /// 
    /// Render set
    /// - Iterate through all the nodes 
    ///     - If a node is renderable (IRenderable) it is added to tehlist
    ///         --> of renderable objects
    /// - Iterate through all the nodes 
    ///     - If a node is animated (IAnimated) it is added to the list 
    ///     - If a node is controller (INodeController) it is added to the list
    /// - Process all the controllers
    /// - Process all the animated objects
    ///     - This controls the paricle behavior (physics) emitters, effectors..
    /// - Process all the renderable objects
    ///     - Allows making a texture, deforms the meshes
    /// </summary>
    public class SceneManager
    {
        /// <summary>
        /// Root of the node hierarchy, created with the manager and never replaced.
        /// </summary>
        SceneNode rootSceneNode;
        ICamera primaryCamera;

        private RenderServices renderServices;

        List<IAnimated> allAnimatedNodes = new List<IAnimated>();
        List<SceneNode> allRenderableNodes = new List<SceneNode>();
        List<ILight> allLights = new List<ILight>();

        /// <summary>
        /// Set by Update, cleared by Render, so Render can run an update itself if none happened.
        /// </summary>
        bool isUpdateCalled = false;

        private PrimaryRenderWorkingSet primaryRenderSet;


        public SceneManager(RenderServices renderServices)
        {
            this.renderServices = renderServices;
            this.rootSceneNode = new SceneNode(this);
            this.primaryRenderSet = new PrimaryRenderWorkingSet(this);
        }

        /// <summary>
        /// Gets root scene node.
        /// </summary>
        public SceneNode RootSceneNode
        {
            get { return this.rootSceneNode; }
        }

        public ICamera PrimaryCamera
        {
            get { return primaryCamera; }
            set { primaryCamera = value; }
        }

        public RenderServices RenderServices
        {
            get { return renderServices; }
        }


        /// <summary>
        /// Update the graphical components only. 
        /// 
        /// Uses: This method should be called at the beginning of the render cycle
        /// in order to get the current scene ready for rendering. During this call,
        /// Each node gets into Update phase. This method is useful when you 
        /// want to work with positional information contained in a node to,
        /// before rendereing the scene.
        /// </summary>
        /// <param name="elapsedTime"></param>
        public void Update(float elapsedTime)
        {
            // Per-frame debug counters are reset before any node work is measured.
            renderServices.RenderDebugData.ResetPerformanceData(elapsedTime);

            // Lists are rebuilt every frame so nodes added, removed or disabled since the last
            // frame are reflected.
            this.GetAllNodesForUpdatingAndRendering();

            // Animated nodes update before pre-rendering so the render set sees this frame's
            // state.
            this.UpdateSceneNodes(elapsedTime);
            
            this.PreRender();


            this.isUpdateCalled = true;
        }


        /// <summary>
        /// Render the scene. In case you are doing complex modifications to the scene in order to make it 
        /// suitable for rendering, call this methos only after these modifications ar done. 
        /// i.e. Updating the scene and pre render it.
        /// This excuted the rendering set.
        /// </summary>
        public void Render()
        {
            // Rendering without an Update first runs one with zero elapsed time, so nothing
            // advances but the lists are filled.
            if (! this.isUpdateCalled) {
                this.Update(0);
            }

            // Render the render set
            this.primaryRenderSet.Render();

            // Reset so the next Render again needs a fresh Update.
            this.isUpdateCalled = false;
        }


        private void GetAllNodesForUpdatingAndRendering()
        {
            // Collected through the root, so only nodes attached under it are updated, rendered or
            // lit.
            List<SceneNode> allNodes = this.rootSceneNode.GetAllNodes();

            this.allRenderableNodes.Clear();
            this.allAnimatedNodes.Clear();
            this.allLights.Clear();

            for (int i = 0; i < allNodes.Count; i++) {
                SceneNode node = allNodes[i];

                IRenderable renderable = node as IRenderable;
                // Disabled nodes are left out of the lists for this frame entirely.
                if ((renderable != null) && renderable.RenderEnabled) {
                    this.allRenderableNodes.Add(node);
                }

                IAnimated animatedNode = node as IAnimated;
                if ((animatedNode != null) && animatedNode.UpdateEnabled) {
                    this.allAnimatedNodes.Add(animatedNode);
                }

                ILight light = node as ILight;
                if ((light != null) && light.LightEnabled) {
                    this.allLights.Add(light);
                }
            }
        }


        internal List<SceneNode> AllRenderableNodes
        {
            get { return allRenderableNodes; }
        }

        internal List<ILight> AllLights
        {
            get { return allLights; }
        }


        private void UpdateSceneNodes(float elapsedTime)
        {
            // Runs sequentially on the calling thread, in the order the nodes were collected.
            for (int i = 0; i < this.allAnimatedNodes.Count; i++) {
                this.allAnimatedNodes[i].Update(elapsedTime);
            }
        }


        private void PreRender()
        {
            this.primaryRenderSet.PreProcess();            
        }
    }
}
