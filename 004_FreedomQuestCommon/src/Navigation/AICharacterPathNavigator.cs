using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using SyroZo.Utilities.Core;
using Tools.GameTypes.GameScenes.AI;
using FreedomQuest.Common.Characters;

namespace FreedomQuest.Common.Navigation
{
    /// <summary>
    /// A character path navigator for given specified path.
    /// </summary>
    public class AICharacterPathNavigator
    {
        #region Fields
        /// <summary>
        /// Set only by the RunBehavior methods; while it is null, Update does nothing.
        /// </summary>
        private CharacterBehaviorNode currentPath;
        private Character character;
        private AICharacterController characterController;
        private float currentWayPointTime;
        private int targetWayPointIndex;
        /// <summary>
        /// +1 walks forward through the way-points, -1 walks backward, 0 means the character has
        /// stopped at the final way-point and stays there.
        /// </summary>
        private int movementDirection;
        #endregion
        //
        #region .ctor
        public AICharacterPathNavigator(Character character)
        {
            #region Assert
            // Thrown before the controller is built, because the controller is created from this
            // character.
            if (character == null) { throw new NullReferenceException("character"); }
            #endregion
            //
            this.character = character;
            this.characterController = new AICharacterController(character);
        }
        #endregion
        //
        #region Public Methods
        public void RunBehaviorImmediately(CharacterBehaviorNode path)
        {
            // With no way-points, indexing way-point 0 or the target way-point later would throw.
            if (path.PathWayPoints.Count == 0) { throw new ArgumentException("The path doesn't have any way-points.", "path"); }
            //
            currentPath = path;
            //
            //Find the nearest point on path to character's position.
            int targetWayPointIndex;
            int movementDirection;
            Vector3 nearestPoint = GetNearestPointOnPathToStart(path, out targetWayPointIndex, out movementDirection);
            //Now make the character face to
            //either the point on the path exactly or the next or the previous way-point after the specified way-point.
            Quaternion orientation;
            // The 0.05 tolerance matches the one used in GetNearestPointOnPathToStart to decide
            // that a point is on a way-point.
            if (Vector3.Distance(nearestPoint, path.PathWayPoints[targetWayPointIndex].Transformation.Translation) < 0.05f)
            {
                // The character takes the way-point's own facing if it will wait there or will not
                // move on. Otherwise it faces the next way-point in its walking direction.
                if (path.PathWayPoints[targetWayPointIndex].Duration > float.Epsilon || movementDirection == 0)
                {
                    orientation = GetFacing(path.PathWayPoints[targetWayPointIndex].Transformation);
                }
                else
                {
                    // Wraps past either end of the list. For 4 way-points, index 3 with direction
                    // +1 gives 0, and index 0 with direction -1 gives 3.
                    int i = targetWayPointIndex + movementDirection;
                    if (i > path.PathWayPoints.Count - 1) { i = 0; }
                    else if (i < 0) { i = path.PathWayPoints.Count - 1; }
                    orientation = GetFacing(nearestPoint, path.PathWayPoints[i].Transformation.Translation);
                }
            }
            else
            {
                // Off a way-point, the character faces the way-point it is heading to.
                orientation = GetFacing(nearestPoint, path.PathWayPoints[targetWayPointIndex].Transformation.Translation);
            }
            //
            this.CharacterPosition = nearestPoint;
            this.CharacterOrientation = orientation;
            // The locals shadow the fields of the same name, so the result is copied into the
            // fields here.
            this.targetWayPointIndex = targetWayPointIndex;
            this.movementDirection = movementDirection;
        }

        public void RunBehaviorFromStart(CharacterBehaviorNode path)
        {
            if (path.PathWayPoints.Count == 0) { throw new ArgumentException("The path doesn't have any way-points.", "path"); }
            //
            this.currentPath = path;
            // Resets the whole transform before position and orientation are set, so nothing from
            // the previous transform remains.
            this.character.PhysicalCharacter.RigidBody.WorldTransformation = Matrix.Identity;
            this.CharacterPosition = path.PathWayPoints[0].Transformation.Translation;
            this.CharacterOrientation = GetFacing(path.PathWayPoints[0].Transformation);
            this.targetWayPointIndex = 0;
            // Always starts forward from way-point 0, whatever the path type.
            this.movementDirection = 1;
        }

        public void RunBehaviorSmoothly(CharacterBehaviorNode path)
        {
            if (path.PathWayPoints.Count == 0) { throw new ArgumentException("The path doesn't have any way-points.", "path"); }
            //
            this.currentPath = path;
            //Find the nearest point on path to character's position.
            int idx;
            int movementDirection;
            // The nearest point is thrown away and the character is not moved. It walks from where
            // it stands to the chosen target way-point.
            GetNearestPointOnPathToStart(path, out idx, out movementDirection);
            //
            targetWayPointIndex = idx;
            this.movementDirection = movementDirection;
        }
        #endregion
        //
        #region Protected Properties
        protected CharacterBehaviorNode CurrentPath { get { return currentPath; } }
        //
        protected Character Character { get { return character; } }
        //
        protected AICharacterController CharacterController { get { return characterController; } }
        //
        protected float CurrentWayPointTime { get { return currentWayPointTime; } }
        //
        protected float TargetWayPointIndex { get { return targetWayPointIndex; } }
        #endregion
        //
        #region Public Methods
        /// <summary>
        /// Updates the path navigator.
        /// </summary>
        /// <param name="elapsedTime">Time elapsed since last updated.</param>
        public virtual void Update(float elapsedTime)
        {
            #region Assert
            // Nothing happens until one of the RunBehavior methods has set a path.
            if (currentPath == null) { return; }
            #endregion
            //
            characterController.SetMovementTarget(currentPath.PathWayPoints[targetWayPointIndex].Transformation);
            //
            bool isStopOnce = false;
            if (characterController.IsReachedTarget)
            {
                // Time is added only while the character stands at the target. It is reset to 0
                // once the next way-point is chosen.
                currentWayPointTime += elapsedTime;
                // With a Duration of 0 the character leaves on the first frame it reaches the
                // way-point, unless elapsedTime is 0.
                if (currentWayPointTime <= currentPath.PathWayPoints[targetWayPointIndex].Duration) { isStopOnce = true; }
                else
                {
                    switch (currentPath.PathType)
                    {
                        case PathTypes.Loop:
                            // Forces the forward direction, since a Loop can be entered with -1 or
                            // 0 from the nearest-point search.
                            movementDirection = 1;
                            targetWayPointIndex += movementDirection;
                            if (targetWayPointIndex > currentPath.PathWayPoints.Count - 1) { targetWayPointIndex = 0; }
                            break;
                        case PathTypes.NTimes:
                            // With movementDirection 0 the index stays on the last way-point, so
                            // the character stays there for good.
                            targetWayPointIndex += movementDirection;
                            //If it's reached the last point, then it's not possible to increase number of repetitions further.
                            if (targetWayPointIndex > currentPath.PathWayPoints.Count - 1)
                            {
                                targetWayPointIndex = currentPath.PathWayPoints.Count - 1;
                                movementDirection = 0;
                            }
                            break;
                        case PathTypes.BackAndForth:
                            targetWayPointIndex += movementDirection;
                            if (targetWayPointIndex > currentPath.PathWayPoints.Count - 1)
                            {
                                // Reflects off the end. For 5 way-points, index 5 becomes 3 with
                                // direction -1. A one-point path stays on way-point 0.
                                targetWayPointIndex = Math.Max(currentPath.PathWayPoints.Count - 2, 0);
                                movementDirection = currentPath.PathWayPoints.Count > 1 ? -1 : 0;
                            }
                            else if (targetWayPointIndex < 0)
                            {
                                // Reflects off the start: index -1 becomes 1 with direction +1.
                                targetWayPointIndex = 1;
                                movementDirection = 1;
                            }
                            break;
                        default:
                            throw new ApplicationException("Unexpected path type: " + currentPath.PathType);
                    }
                    // Only reset when a new target is chosen, so the wait time builds up across
                    // frames at the same way-point.
                    currentWayPointTime = 0;
                }
            }
            else
            {
                characterController.Update(elapsedTime);
            }
            //Note: processing character here while it's not moving (just stops on each way-point) will allow to go further to penetrations. If not to do this,
            //it's necessary to check if there's a penetration while in the way-point (or in both way-points in much more complex way).
            if (movementDirection == 0 || isStopOnce)
            {
                // Also keeps the controller running while the character waits or has stopped for
                // good, because the else branch above does not run while the target is reached.
                characterController.Update(elapsedTime);
            }
        }

        /// <summary>
        /// The heights are flattened so the result is only a turn about the Y axis. Equal X and Z
        /// positions give a zero vector, and normalizing it yields NaN.
        /// </summary>
        public static Quaternion GetFacing(Vector3 wayPoint1Position, Vector3 wayPoint2Position)
        {
            //Ignore 'Y' coordinated (up direction).
            wayPoint1Position.Y = 0;
            wayPoint2Position.Y = 0;
            //
            Vector3 targetFacingNormal = Vector3.Normalize(wayPoint2Position - wayPoint1Position);
            //
            return GetFacing(targetFacingNormal);
        }

        public static Quaternion GetFacing(Matrix transformation)
        {
            //Transform UnitZ to normal into current way-point orientation.
            Vector3 targetFacingNormal = Vector3.Normalize(
                Vector3.TransformNormal(new Vector3(0, 0, 1), transformation));
            //
            return GetFacing(targetFacingNormal);
        }

        /// <summary>
        /// Asin only covers -90..90 degrees, so facings pointing behind +Z fold back into that
        /// range, unlike GetFacing.
        /// </summary>
        public static float GetFacingAngle(Matrix transformation)
        {
            Vector3 targetFacingNormal = Vector3.Normalize(
                Vector3.TransformNormal(new Vector3(0, 0, 1), transformation));

            Vector3 v0 = new Vector3(0, 0, 1);
            Vector3 cross = Vector3.Cross(v0, targetFacingNormal);
            float sinA = cross.Length();
            // The sign comes from cross.Y. With Y as the only turn axis, cross.Y is 0 both for
            // facing +Z and for facing -Z.
            float angle = (float)Math.Asin(MathHelper.Clamp(sinA, -1, 1)) * Math.Sign(cross.Y);

            return angle;
        }

        public static Quaternion GetFacing(Vector3 targetFacingNormal)
        {
            //The vectors are normalized.
            Vector3 v0 = new Vector3(0, 0, 1);
            Vector3 v1 = targetFacingNormal;
            
            Vector3 cross = Vector3.Cross(v0, v1);
            float dot = Vector3.Dot(v0, v1);

            // Acos gives 0..pi and the sign of cross.Y picks the turn direction, so the full turn
            // from +Z is recovered. For example, +X gives +pi/2.
            float dott = (float)(Math.Acos(MathHelper.Clamp(dot, -1, 1)) * (cross.Y < 0 ? -1 : 1));

            return Quaternion.CreateFromAxisAngle( Vector3.Up, dott);
        }
        #endregion
        //
        #region Private Methods
        private Vector3 GetNearestPointOnPathToStart(CharacterBehaviorNode path, out int targetWayPointIndex, out int movementDirection)
        {
            //If there's only one way-point in the path, move to it.
            if (path.PathWayPoints.Count == 1)
            {
                targetWayPointIndex = 0;
                movementDirection = 0;
                return path.PathWayPoints[0].Transformation.Translation;
            }
            //
            Vector3 currentCharacterPosition = CharacterPosition;
            //
            //Find the two ray-like ways the nearest points to character's position on and use this info to get the right target way-point.
            #region Find the indices of the nearest way-points.
            //The indices of the nearest points.
            int closest1 = -1;
            int closest2 = -1;
            //
            float targetDistance = float.MaxValue;
            int temp;
            // A running minimum: closest2 becomes the new nearest index and closest1 the previous
            // one. After the loop closest1 is replaced by the neighbour of closest2 whose segment
            // lies nearer to the character.
            for (int i = 0; i < path.PathWayPoints.Count; i++)
            {
                float anotherDistance = Vector3.Distance(path.PathWayPoints[i].Transformation.Translation, currentCharacterPosition);
                if (anotherDistance < targetDistance)
                {
                    temp = closest2;
                    closest2 = i;
                    closest1 = temp;
                    targetDistance = anotherDistance;
                }
            }
            int previous = closest2 - 1;
            int next = closest2 + 1;
            if (path.PathType == PathTypes.Loop)
            {
                if (previous < 0) { previous = path.PathWayPoints.Count - 1; }
                if (next > path.PathWayPoints.Count - 1) { next = 0; }
            }
            if (previous < 0) { closest1 = next; }
            else if (next > path.PathWayPoints.Count - 1) { closest1 = previous; }
            else
            {
                Vector3 nearestTranslation = path.PathWayPoints[closest2].Transformation.Translation;
                float previousDistance = Vector3.Distance(new LimitedRay(nearestTranslation, path.PathWayPoints[previous].Transformation.Translation).GetClosestPoint(currentCharacterPosition), currentCharacterPosition);
                float nextDistance = Vector3.Distance(new LimitedRay(nearestTranslation, path.PathWayPoints[next].Transformation.Translation).GetClosestPoint(currentCharacterPosition), currentCharacterPosition);
                closest1 = previousDistance <= nextDistance ? previous : next;
            }
            #endregion
            Matrix closest1Matrix; Matrix closest2Matrix;
            //Well, it's just a point fine enough for being the target way-point.
            if (closest1 == -1)
            {
                targetWayPointIndex = closest2;
                // At the last point of a BackAndForth path, the only way to continue is backward.
                if (path.PathType == PathTypes.BackAndForth && targetWayPointIndex == path.PathWayPoints.Count - 1) { movementDirection = -1; }
                else { movementDirection = 1; }
                closest2Matrix = path.PathWayPoints[targetWayPointIndex].Transformation;
                return closest2Matrix.Translation;
            }
            //Really naive way:
            //just choose the ray and get closest point to character's position.
            closest2Matrix = path.PathWayPoints[closest2].Transformation;
            // The closest point on the segment between the two found way-points is where the
            // character rejoins the path.
            LimitedRay ray = new LimitedRay(closest2Matrix.Translation, path.PathWayPoints[closest1].Transformation.Translation);
            Vector3 closestPoint = ray.GetClosestPoint(currentCharacterPosition);
            //
            #region Find the target way-point for the way-points are ray-like.
            targetWayPointIndex = -1;
            // Within 0.05 of a way-point, the closest point counts as that way-point.
            if (Vector3.Distance(closestPoint, path.PathWayPoints[closest2].Transformation.Translation) < 0.05f) { targetWayPointIndex = closest2; }
            else if (Vector3.Distance(closestPoint, path.PathWayPoints[closest1].Transformation.Translation) < 0.05f) { targetWayPointIndex = closest1; }
            //
            //Here is the excuse based on path type and the position the character has.
            switch (path.PathType)
            {
                case PathTypes.Loop:
                    if (targetWayPointIndex == -1)
                    {
                        // After the swap closest1 holds the larger index, which is the next one
                        // when moving forward.
                        if (closest1 < closest2)
                        {
                            temp = closest1;
                            closest1 = closest2;
                            closest2 = temp;
                        }
                        // The pair (0, last) is the wrap-around segment of a loop, so going
                        // forward leads to way-point 0, not the last one.
                        if (closest2 == 0 && closest1 == path.PathWayPoints.Count - 1) { targetWayPointIndex = 0; }
                        else { targetWayPointIndex = closest1; }
                    }
                    //Now if a character is on a path but not exactly on way-point, the code will drive it only to it's point way-point at first.
                    //On the next loop iteration it will find target way-point.
                    //If to assign targetWayPointIndex to closest2 here, it will move to closest1 and then iterate to move again closest2.
                    movementDirection = 1;
                    break;
                case PathTypes.NTimes:
                    if (targetWayPointIndex == -1)
                    {
                        if (closest1 < closest2)
                        {
                            temp = closest1;
                            closest1 = closest2;
                            closest2 = temp;
                        }
                        // Heads for the higher index so the path keeps going forward.
                        targetWayPointIndex = closest1;
                        movementDirection = 1;
                    }
                    else if (targetWayPointIndex == path.PathWayPoints.Count - 1)
                    {
                        // Already on the final way-point of a path that does not repeat, so the
                        // character stops there.
                        movementDirection = 0;
                    }
                    else { movementDirection = 1; }
                        
                    break;
                case PathTypes.BackAndForth:
                    if (targetWayPointIndex == -1)
                    {
                        // Aims at the nearer way-point and walks away from closest1, its
                        // neighbour on the same segment.
                        targetWayPointIndex = closest2;
                        if (closest2 < closest1) { movementDirection = -1; }
                        else { movementDirection = 1; }
                    }
                    else { movementDirection = 1; }
                    break;
                default:
                    throw new ApplicationException("Unexpected path type: " + path.PathType);
            }
            #endregion
            //
            return closestPoint;
        }
        #endregion
        //
        #region Private Properties
        private Vector3 CharacterPosition
        {
            get { return character.PhysicalCharacter.RigidBody.Position; }
            set { character.PhysicalCharacter.RigidBody.Position = value; }
        }
        //
        private Quaternion CharacterOrientation
        {
            get { return character.PhysicalCharacter.RigidBody.Orientation; }
            set { character.PhysicalCharacter.RigidBody.Orientation = value; }
        }
        #endregion
    }
}
