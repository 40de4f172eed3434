using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using Tools.ContentObjects.GameObjectsPipeline;

using SyroZo.Physics.RayCasting;
using SyroZo.Utilities.Core;
using SyroZo.Utilities.NoiseGeneration;

using FreedomQuest.Common.Services;
using FreedomQuest.Common.Items;
using FreedomQuest.Episode101.Characters;
using FreedomQuest.Episode101.Scenes;

namespace FreedomQuest.Episode101.Items
{
    /// <summary>
    /// Mechanical fly that runs on Vee's light. Near Vee it powers up and crawls after her over the
    /// ground; away from her it powers down and settles. Brought to the hole, it plugs it and the
    /// hole cap counts as repaired.
    /// </summary>
    class MechanicalFly2 : Item
    {
        private const float lightRange = 2.0f;
        private const float powerChangeSpeed = 0.5f;
        private const float moveSpeed = 0.5f;
        private const float followDistance = 0.5f;
        private const float repairDistance = 0.5f;
        private const float hoverHeight = 0.3f;
        private const float rayLength = 0.5f;

        private AdvancedNoiseGenerator noiseGenerator;
        private float functionalityLevel;
        private Vector3 groundPosition;
        private bool firstUpdate = true;

        public MechanicalFly2(GameObjectData data, GameServices gameServices) : base(data, gameServices)
        {
            noiseGenerator = new AdvancedNoiseGenerator(new PerlinNoiseGenerator());
            noiseGenerator.Frequency = 10.0f;
            noiseGenerator.Amplitude = 0.05f;
            noiseGenerator.Octaves = 2;
            noiseGenerator.Persistence = 0.3f;
        }

        public Vee Vee { get; set; }

        public HoleCap HoleCap { get; set; }

        /// <summary>
        /// The item marking the hole the fly has to plug.
        /// </summary>
        public Item HoleCapLocation { get; set; }

        /// <summary>
        /// The occluders the fly crawls on.
        /// </summary>
        public IEnumerable<IRayOccluder> GroundObject { get; set; }

        /// <summary>
        /// 0 when the fly is off, 1 when it runs fully; it moves by 0.5 per second towards 1 while
        /// Vee is within 2 units and towards 0 otherwise.
        /// </summary>
        public float FunctionalityLevel
        {
            get { return functionalityLevel; }
        }

        protected override void OnUpdate(float elapsedTime)
        {
            if (firstUpdate)
            {
                // Like the first fly, the start is taken on the first update, where it holds the
                // placed position.
                groundPosition = WorldTransformation.Translation;
                firstUpdate = false;
            }

            // Once the hole is plugged the fly stays where it is.
            if (HoleCap == null || !HoleCap.IsRepaired)
            {
                Crawl(elapsedTime);
            }

            base.OnUpdate(elapsedTime);
        }

        private void Crawl(float elapsedTime)
        {
            Vector3 veePosition = Vee != null ? Vee.WorldTransformation.Translation : groundPosition;
            bool isLit = Vee != null && Vector3.Distance(veePosition, groundPosition) < lightRange;
            functionalityLevel = MathHelper.Clamp(functionalityLevel + (isLit ? elapsedTime : -elapsedTime) * powerChangeSpeed, 0, 1);

            // It heads for Vee on the ground plane, as fast as its power allows, and stops short of
            // her.
            Vector3 toVee = veePosition - groundPosition;
            toVee.Y = 0;
            float distance = toVee.Length();
            if (distance > followDistance)
            {
                groundPosition += toVee / distance * Math.Min(distance - followDistance, moveSpeed * functionalityLevel * elapsedTime);
            }

            if (HoleCap != null && HoleCapLocation != null)
            {
                Vector3 hole = HoleCapLocation.WorldTransformation.Translation;
                Vector3 toHole = hole - groundPosition;
                toHole.Y = 0;
                if (toHole.Length() < repairDistance)
                {
                    groundPosition = hole;
                    WorldTransformation = Matrix.CreateTranslation(hole);
                    HoleCap.IsRepaired = true;
                    return;
                }
            }

            // The ground under the new position is looked up from above and below it, so steps
            // and slopes are followed; with no ground found the height is kept.
            Vector3? point, normal;
            IRayOccluder occluder;
            if (GroundObject != null && RayOcclusionCalculator.Intersects(GroundObject,
                new LimitedRay(groundPosition + Vector3.Up * rayLength, groundPosition - Vector3.Up * rayLength), out point, out normal, out occluder))
            {
                groundPosition = point.Value;
            }

            // A running fly hovers and jitters above the ground; as its power fades it settles.
            noiseGenerator.Phase += new Vector3(elapsedTime * 0.06f);
            Vector3 offset = (Vector3.Up * hoverHeight + noiseGenerator.GetSample(Vector3.Zero)) * functionalityLevel;
            WorldTransformation = Matrix.CreateTranslation(groundPosition + offset);
        }
    }
}
