/*
 * Answers the AI's perception questions about one character sensing another. CharacterCanSee first
 * runs IsInsideViewingArea, which checks range, a height band and the field of view. It then casts
 * rays from the eye to the target point and back, and any hit on either ray hides the target.
 * CharacterCanHear needs only the target's speed and its distance from the listener's face. The
 * exceptions list is one shared instance that each sight query clears and refills, so sight
 * queries must not run concurrently on the same WorldModel.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyroZo.Physics.RayCasting;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Characters;
using SyroZo.Utilities.Core;
using SyroZo.Physics;
using FreedomQuest.Common.Services;
using Tools.ContentObjects.GameObjectsPipeline;

namespace FreedomQuest.Common.AI
{
	public class WorldModel
	{
		#region Attributes

		Scene scene;
		GameServices gameServices;

        /// <summary>
        /// Reused buffer of bodies the ray casts ignore. CharacterCanSee refills it on every call
        /// with the observer's and target's rigid bodies.
        /// </summary>
        List<RigidBody> exceptions = new List<RigidBody>();

		#endregion

		#region Constructors

		public WorldModel(Scene scene, GameServices gameServices)
		{
			this.scene = scene;
			this.gameServices = gameServices;
		}

		#endregion

		#region Operations

		public void Update(float elapsedTime)
		{
		}

		public Boolean CharacterCanSee(Character character, Character anotherCharacter)
		{
			Vector3 position, direction, targetPosition, characterPosition;


            // The eye is the face locator's world position, and the gaze is the locator's local
            // Right axis rotated into world space.
            Matrix faceTransform = character.SpecialLocators.FaceLocator.WorldTransformation;
            position = faceTransform.Translation;
            direction = Vector3.TransformNormal(Vector3.Right,character.SpecialLocators.FaceLocator.WorldTransformation);

            // A crouching target is aimed at 0.3 of its height and a standing one at 0.75,
            // measured from the rigid body position.
            if (anotherCharacter.IsCrouching)
                targetPosition = anotherCharacter.PhysicalCharacter.RigidBody.Position + new Vector3(0f, anotherCharacter.CharacterProperties.PhysicalProperties.Height * 0.3f, 0f);
            else
                targetPosition = anotherCharacter.PhysicalCharacter.RigidBody.Position + new Vector3(0f, anotherCharacter.CharacterProperties.PhysicalProperties.Height * 0.75f, 0f);

            // The character's root position sets the lower limit of the height band in
            // IsInsideViewingArea.
            characterPosition = character.WorldTransformation.Translation;

			if (this.IsInsideViewingArea(position, direction, targetPosition, characterPosition, character.CharacterProperties) == false)
				return false;

			// If someone between us.
			this.exceptions.Clear();;
			// Both characters' own bodies are excluded so they cannot count as blockers between
			// eye and target.
			exceptions.Add(character.PhysicalCharacter.RigidBody);
			exceptions.Add(anotherCharacter.PhysicalCharacter.RigidBody);
			RayCastResult result = this.gameServices.PhysicsServices.World.GetRayCastResult(new LimitedRay(position, targetPosition),this.exceptions);
			if (result != null)
				return false;

			// A second cast runs from the target back to the eye, and a hit on it also means the
			// target is not visible.
			result = this.gameServices.PhysicsServices.World.GetRayCastResult(new LimitedRay(targetPosition, position),this.exceptions);
			if (result != null)
				return false;

			return true;
		}

		public Boolean CharacterCanHear(Character character, Character anotherCharacter)
		{
			// Only the target's linear speed matters, so a target that is motionless or slower
			// than 2 is never heard, whatever the distance.
			float velocity = anotherCharacter.PhysicalCharacter.RigidBody.LinearVelocity.Length();

			if (velocity < 2)
				return false;

			Vector3 position;
			Vector3 targetPosition;
			Matrix worldTransformation = character.SpecialLocators.FaceLocator.WorldTransformation;
			position = worldTransformation.Translation;
			// Hearing aims at the target's mid height above its root, not at the crouch-dependent
			// points used for sight.
			targetPosition = anotherCharacter.WorldTransformation.Translation + new Vector3(0f, anotherCharacter.CharacterProperties.PhysicalProperties.Height / 2, 0f);

			float distance = Vector3.Distance(position, targetPosition);
			if (distance <= character.CharacterProperties.GameplayProperties.MaxHearingRange)
				return true;
			
			return false;
		}
		
		#endregion

		
		#region Helper Methods

		private Boolean IsInsideViewingArea(Vector3 eyePosition, Vector3 eyeDiretion, Vector3 targetPosition, Vector3 characterPosition, CharacterPropertiesData characterProperties)
		{
			// Check distance
            if (Vector3.Distance(eyePosition, targetPosition) > characterProperties.GameplayProperties.MaxViewingRange)
				return false;

			// Check height
			if (targetPosition.Y > eyePosition.Y + characterProperties.PhysicalProperties.Height / 3)
				return false;
			// The target must lie inside a vertical band. With a height of 1.8, that band runs
			// from 0.6 above the eye down to 0.6 below the observer's root.
			if (targetPosition.Y < characterPosition.Y - characterProperties.PhysicalProperties.Height / 3)
				return false;

			// A field of view of a full circle or more skips the angle test.
			if (characterProperties.GameplayProperties.FieldOfView >= 2 * Math.PI)
				return true;

			// The positions are flattened onto the horizontal plane, so the angle below measures
			// horizontal deviation only.
			eyePosition.Y = 0; targetPosition.Y = 0;
            // The clamp keeps Acos inside its domain when rounding pushes the dot product slightly
            // past ±1.
            float cosine = MathHelper.Clamp(Vector3.Dot(Vector3.Normalize(targetPosition - eyePosition), eyeDiretion), -1, 1);
			float angleBetween = (float)Math.Acos(cosine);

			// The field of view is the full cone width. For example, π/2 accepts targets up to π/4
			// (45°) either side of the gaze.
			if (angleBetween <= characterProperties.GameplayProperties.FieldOfView / 2)
				return true;
			return false;
		}

		#endregion
	}
}
