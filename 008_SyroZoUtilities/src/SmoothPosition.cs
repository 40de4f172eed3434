/*
 * Trails an object's world translation with a lagging Position and reports how fast that Position
 * moves. Each Update moves Position part of the way toward the object. It snaps through Reset when
 * the gap is larger than MaxDistance and stays still inside DeadZone. While disabled, Position
 * follows the object exactly.
 */
using Microsoft.Xna.Framework;

namespace SyroZo.Utilities
{
	public class SmoothPosition
	{
		public SmoothPosition(SyroZo.Utilities.Core.IPositioned3D object3D)
		{
			this.object3D = object3D;
		}

		private SyroZo.Utilities.Core.IPositioned3D object3D;

		private Vector3 position;

		private bool enabled = true;
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		public Vector3 Position 
		{
			get { return position; }
		}	
		 
		private float maxDistance = 0.3f;
		public float MaxDistance
		{
			get { return maxDistance; }
			set { maxDistance = value; }
		}

		private float mediumDistance = 0.1f;
		public float MediumDistance
		{
			get { return mediumDistance; }
			set { mediumDistance = value; }
		}

		private float deadZone = 0.02f;
		public float DeadZone
		{
			get { return deadZone; }
			set { deadZone = value; }
		}

		private float followSpeed = 0.5f;
		public float FollowSpeed
		{
			get { return followSpeed; }
			set { followSpeed = value; }
		}

		private Vector3 actualLinearVelocity;
		
		private Vector3 previousPosition;

		public Vector3 ActualLinearVelocity {
			get { return actualLinearVelocity; }
		}

		public void Update(float elapsedTime) 
		{		
			Vector3 objectPosition = object3D.WorldTransformation.Translation;
			
			if (!this.Enabled) {
				// ActualLinearVelocity keeps its last value while disabled.
				this.previousPosition = this.position = objectPosition;
				return;
			}
            
			Vector3 distance = objectPosition - position;
			float distanceLength = distance.Length();

			if (distanceLength > this.MaxDistance) {
				this.Reset();
				return;
			}
			
			// Inside the dead zone neither Position nor the velocity changes, so
			// ActualLinearVelocity keeps its previous value.
			if (distanceLength <= this.DeadZone) {
				return;
			}
			
			// With the default settings and a gap of 0.1, speedFactor is 0.5 and distanceFactor is
			// about 0.333, so Position moves about 16.7% of the gap. With a gap of 0.06 it moves
			// 5%.
			float speedFactor = FollowSpeed * MathHelper.Clamp((distanceLength - this.DeadZone) / (this.MediumDistance - this.DeadZone), 0f, 1f);
			float distanceFactor = distanceLength / this.MaxDistance;
			
			float cameraSpeed = distanceFactor * speedFactor;
			cameraSpeed = MathHelper.Clamp(cameraSpeed, 0, 1);

			position += distance * cameraSpeed;

			// A zero elapsed time skips the velocity update, which avoids dividing by zero.
			// previousPosition then stays at the older point.
			if (elapsedTime > float.Epsilon)
			{
				Vector3 travelled = position - previousPosition;
				actualLinearVelocity = travelled / elapsedTime;
				previousPosition = position;
			}
			
		}

		public void Reset()
		{
			this.position = object3D.WorldTransformation.Translation;
			this.previousPosition = position;
			this.actualLinearVelocity = new Vector3();
		}
	}
}
