using System;
using Tools.ContentObjects.GameObjectsPipeline;
using FreedomQuest.Common.Services;
using Microsoft.Xna.Framework;
using SyroZo.Physics;
using SyroZo.Physics.CollisionShapes;
using SyroZo.ContentObjects.PhysicsPipeline;
using SyroZo.Utilities;
using SyroZo.SceneManagement.RenderableNodes;
using Tools.GameTypes.GameObjects.Physics;
using System.Collections.Generic;

namespace FreedomQuest.Common.Entities
{
	/// <summary>
	/// Represents a game-object with physical properties.
	/// </summary>
	public class PhysicalGameObject : GameObject
	{
		#region Fields
		/// <summary>
		/// The world of this object which contains all other physical objects.
		/// </summary>
		protected World physicsWorld;
		/// <summary>
		/// The item's rigid body. Will be null if the item doesn't have a physical definition.
		/// </summary>
		protected RigidBody rigidBody;
	
		/// <summary>
		/// Gets the game object's properties.
		/// </summary>
		private ItemPropertiesData itemProperties;
		/// <summary>
		/// Gets or sets the offset of the collision shape relative to the 3D-model's placement.
		/// </summary>
		private Matrix collisionShapeOffset = Matrix.Identity;
		#endregion Fields

		#region Constructors
		/// <summary>
		/// Creates a new game-object with the given properties.
		/// </summary>
		/// <param name="data">Game-object's settings.</param>
		/// <param name="gameServices">The game services.</param>
		/// <exception cref="ArgumentException">The game-object data does not have item properties.</exception>
		public PhysicalGameObject(GameObjectData data, GameServices gameServices)
			: base(data, gameServices)
		{
			// Item properties are required, so the check runs before any physics setup that reads
			// the attributes.
			itemProperties = data.ItemProperties;
			if (itemProperties == null)
			{
				throw new ArgumentException("The game-object data does not have item properties.", "data");
			}

			// The world must be cached before InitializePhysics, because OnEnabledChanged adds and
			// removes the body from this world.
			physicsWorld = gameServices.PhysicsServices.World;
			// For NoCollision objects this leaves rigidBody null, and the transformation paths
			// fall back to the graphical or dummy node.
			InitializePhysics();

			// Set the event to change the physical object's states according to the item's enabled state.
			EnabledChanged += OnEnabledChanged;
		}
		#endregion Constructors

		#region Properties
		/// <summary>
		/// Gets the item's physical object.
		/// </summary>
		public RigidBody RigidBody
		{
			get
			{
				return rigidBody;
			}
		}

		/// <summary>
		/// Gets the game object's properties.
		/// </summary>
		public ItemPropertiesData ItemProperties
		{
			get
			{
				return itemProperties;
			}
		}

		/// <summary>
		/// Gets or sets the world's transformation.
		/// </summary>
		public override Matrix WorldTransformation
		{
			get
			{
				// Static and Dynamic objects take their placement from the rigid body, offset back
				// by the collision shape's offset so the model lines up with the mesh.
				switch (Data.PhysicalAttributes.CollisionType)
				{
					case CollisionType.Static:
					case CollisionType.Dynamic:
						return collisionShapeOffset * rigidBody.WorldTransformation;

					default:
						if (GraphicalObject != null)
						{
							return (GraphicalObject.ModelSceneNode as Object3DSceneNode).WorldTransformation;
						}
						return DummyObject.WorldTransformation;
				}
			}

			set
			{
				switch (Data.PhysicalAttributes.CollisionType)
				{
					case CollisionType.Static:
					case CollisionType.Dynamic:
						// The shape offset is stripped before writing to the body, so reading back
						// returns the same matrix as long as it has no scale.
						var changedElements = new TransformationMatrixDecomposer(Matrix.Invert(collisionShapeOffset) * value, true);
						// Scale is forced to 1 because the body holds only position and rotation;
						// a scaled placement loses its scale here.
						changedElements.Scale = new Vector3(1f); // Ignore scale on physics objects.
						rigidBody.WorldTransformation = changedElements.Transformation;
						break;

					default:
						if (GraphicalObject != null)
						{
							(GraphicalObject.ModelSceneNode as Object3DSceneNode).WorldTransformation = value;
						}
						else
						{
							DummyObject.WorldTransformation = value;
						}
						break;
				}
			}
		}
		#endregion Properties

		#region Event handlers
		/// <summary>
		/// This event handler is called when the value of the Enabled property of the object has changed.
		/// </summary>
		/// <param name="sender">The event's raiser.</param>
		/// <param name="e">Event arguments.</param>
		private void OnEnabledChanged(object sender, EventArgs e)
		{
			// Objects without physics have no body to add or remove.
			if (rigidBody == null)
			{
				return;
			}

			if (Enabled)
			{
				// The Contains check keeps the body from being added twice when Enabled is toggled
				// on repeatedly.
				if (!physicsWorld.RigidBodies.Contains(rigidBody))
				{
					physicsWorld.RigidBodies.Add(rigidBody);
				}
			}
			else
			{
				// Remove the physical object.
				physicsWorld.RigidBodies.Remove(rigidBody);
			}
		}
		#endregion Event handlers

		#region Methods
		/// <summary>
		/// Updates this game-object.
		/// </summary>
		/// <param name="elapsedTime">Elapsed time since the last update.</param>
		protected override void OnUpdate(float elapsedTime)
		{
			// Set the object's position and rotation according to its physical state.
			switch (Data.PhysicalAttributes.CollisionType)
			{
				// Physics drives the model, or the dummy when there is no model, for Dynamic and
				// Static objects.
				case CollisionType.Dynamic:
				case CollisionType.Static:
					if (GraphicalObject != null)
					{
						(GraphicalObject.ModelSceneNode as Object3DSceneNode).WorldTransformation = collisionShapeOffset * rigidBody.WorldTransformation;
					}
					else
					{
						DummyObject.WorldTransformation = collisionShapeOffset * rigidBody.WorldTransformation;
					}
					break;
					
				// For User objects the direction is reversed: the scene node drives the body, so
				// the physics world sees where game logic placed it.
				case CollisionType.User:
					// Update the user's object using the current graphic object's position and rotation.
					if (GraphicalObject != null)
					{
						rigidBody.WorldTransformation = (GraphicalObject.ModelSceneNode as Object3DSceneNode).WorldTransformation;
					}
					else
					{
						rigidBody.WorldTransformation = DummyObject.WorldTransformation;
					}
					break;
			}

			// The base update runs after the sync so it sees this frame's placement.
			base.OnUpdate(elapsedTime);
		}

		/// <summary>
		/// Initializes the physics functionality.
		/// </summary>
		private void InitializePhysics()
		{
			// Objects that do not collide never get a rigid body.
			if (Data.PhysicalAttributes.CollisionType == CollisionType.NoCollision)
			{
				// No need for physics.
				return;
			}

			// Get the collision shape.
			CollisionShape collisionShape = GetCollisionShape();

			// Create the rigid body for this object and set the collision shape.
			CreateRigidBody(collisionShape);
		}

		/// <summary>
		/// Collects the necessary information to create the physical object according to its graphical model.
		/// </summary>
		/// <returns>The physical object.</returns>
		private CollisionShape GetCollisionShape()
		{
			CollisionShape collisionShape = null;
			if (GraphicalObject != null)
			{
				// Gather physical information from the model's mesh data.
				var tags = Data.Mesh.Tag as Dictionary<string, object>;
				// The collision shape comes from the model's mesh tag; a missing key or a null
				// value both throw.
				object collisionTag;
				if (tags != null &&
					tags.TryGetValue("CollisionShape", out collisionTag))
				{
					if (collisionTag == null)
					{
						throw new ApplicationException("The item's model doesn't have a collision shape.");
					}
					// The shape is cloned so each object owns its shape, and changing the center
					// of mass below does not touch the shared mesh data.
					collisionShape = (collisionTag as ModelCollisionShape).CollisionShape.Clone();
				}

				if (collisionShape == null)
				{
					throw new ApplicationException("The item's model doesn't have a collision shape.");
				}

				// Set the collision shape's offset.
				if (Data.PhysicalAttributes.CollisionType == CollisionType.Dynamic &&
					collisionShape is CompoundCollisionShape)
				{
					// Only Dynamic compound shapes are recentred, because only they move around
					// their mass center; the returned offset maps the body back to the model's
					// origin.
					collisionShapeOffset = (collisionShape as CompoundCollisionShape).CorrectTheCenterOfMass();
				}
			}
			else
			{
				// Add the collision shape to be the dummy's speared area.
				collisionShape = new EstimatedBoxShape(Data.DummyMeshProperties.Extents / 2f);
			}

			return collisionShape;
		}

		/// <summary>
		/// Creates this item's rigid body.
		/// </summary>
		/// <param name="collisionShape">The item's collision shape.</param>
		private void CreateRigidBody(CollisionShape collisionShape)
		{
			// Every body starts asleep with heavy damping and a downward acceleration of 15 units
			// per second squared.
			rigidBody = new RigidBody();
			rigidBody.CollisionShape = collisionShape;
			rigidBody.Friction = Data.PhysicalAttributes.Friction;
			rigidBody.Restitution = Data.PhysicalAttributes.Restitution;
			rigidBody.MaterialId = Data.PhysicalAttributes.MaterialId;
			rigidBody.LinearDamping = .99f;
			rigidBody.AngularDamping = .99f;
			rigidBody.CanSleep = true;
			rigidBody.IsAwake = false;
			rigidBody.Acceleration = new Vector3(0, -15, 0);
			switch (Data.PhysicalAttributes.CollisionType)
			{
				case CollisionType.Dynamic:
					rigidBody.IsUserControlled = false;
					rigidBody.Mass = Data.PhysicalAttributes.Mass;
					break;
				
				case CollisionType.Static:
					rigidBody.IsUserControlled = true;
					// An inverse mass of 0 makes the body immovable; Static bodies are also marked
					// user-controlled.
					rigidBody.InverseMass = 0;
					break;

				case CollisionType.User:
					// User bodies are immovable but not user-controlled; their placement is copied
					// from the scene node each update.
					rigidBody.IsUserControlled = false;
					rigidBody.InverseMass = 0;
					break;
			}
		}
		#endregion Methods
	}
}
