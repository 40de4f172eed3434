/*
 * Basic node of the scene tree: a name, an owning scene manager, a child collection and a parent
 * link. It has helpers to detach a node, reattach it at the root and list its descendants.
 */
using System.Collections.Generic;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement
{
	public class SceneNode
	{
		string name;
		SceneManager sceneManager;
		SceneNodeCollection children;
		SceneNode parent;
		List<SceneNode> allNodes;
		bool enabled = true;

		public SceneNode(SceneManager sceneManager)
		{
			this.sceneManager = sceneManager;
			this.children = new SceneNodeCollection(this);
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public SceneManager SceneManager
		{
			get
			{
				return sceneManager;
			}
		}

		public SceneNodeCollection Children
		{
			get
			{
				return children;
			}
		}

		public SceneNode Parent
		{
			get
			{
				return parent;
			}
			internal set
			{
				parent = value;
			}
		}

		public virtual bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		public virtual IBoundingVolume BoundingVolume
		{
			get
			{
				return NullBoundingVolume.Singletone;
			}
		}

		public void RemoveFromParent()
		{
			if (parent == null)
			{
				return;
			}
			parent.children.Remove(this);
		}

		public void AddToRootSceneNode()
		{
			RemoveFromParent();
			// Detaches the node first, so it leaves its old parent's collection before joining the
			// root.
			sceneManager.RootSceneNode.Children.Add(this);
		}

		/// <summary>
		/// Returns the same cached list on every call, cleared and refilled, so callers must copy
		/// it to keep a snapshot. The node itself is not included.
		/// </summary>
		public List<SceneNode> GetAllNodes()
		{
			if (allNodes == null)
			{
				allNodes = new List<SceneNode>(200);
			}
			allNodes.Clear();
			GetAllNodes(allNodes);
			return allNodes;
		}

		void GetAllNodes(List<SceneNode> nodes)
		{
			// A disabled node contributes none of its descendants, although its parent still lists
			// it.
			if (!enabled)
			{
				return;
			}
			// Each node's children lock is held while its subtree is walked. Siblings are listed
			// before any of their children.
			lock (children.SynchRoot)
			{
				for (int i = 0; i < children.Count; i++)
				{
					nodes.Add(children[i]);
				}
				for (int i = 0; i < children.Count; i++)
				{
					children[i].GetAllNodes(nodes);
				}
			}
		}
	}
}
