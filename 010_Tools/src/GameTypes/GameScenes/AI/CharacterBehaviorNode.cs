using System.Collections.Generic;

namespace Tools.GameTypes.GameScenes.AI
{
    /// <summary>
    /// A named path that a character of a scene can be told to walk.
    /// </summary>
    public class CharacterBehaviorNode
    {
        private List<PathWayPoint> pathWayPoints = new List<PathWayPoint>();

        /// <summary>
        /// Gets or sets the name the scene code looks the behavior up by.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets how the path goes on after its last way point.
        /// </summary>
        public PathTypes PathType { get; set; }

        /// <summary>
        /// Gets the way points, in walking order.
        /// </summary>
        public List<PathWayPoint> PathWayPoints
        {
            get { return this.pathWayPoints; }
            set { this.pathWayPoints = value; }
        }
    }
}
