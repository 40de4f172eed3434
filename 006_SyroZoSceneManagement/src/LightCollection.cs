/*
 * On each PreProcess call, chooses which of the scene's lights are active for the owner's camera
 * and which one casts shadows. Lights are culled against the view frustum and paired with their
 * screen-space size from a pooled buffer. They are then sorted largest first and cut to the
 * renderer's maximum light count. The first shadow-casting light is moved to the front, but a
 * previous main light that is still nearly as large takes the front spot instead. ActiveLights and
 * ShadowCasterLight expose the result until the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement
{
    public class LightCollection
    {
        public const Int32 MaxNumberOfLights = 16;

        /// <summary>
        /// Pairs a light with its screen-space size for sorting. Instances come from a static pool
        /// shared by every LightCollection. GetNewInstance hands out the next free pooled object,
        /// and ReleaseAllInstances marks all of them free again without clearing their fields.
        /// </summary>
        private class LightSizePair
        {
            private static List<LightSizePair> instaces = new List<LightSizePair>();
            private static Int32 usedInstances = 0;

            public ILight Light;
            public Single ScreenSpaceSize;

            public static LightSizePair GetNewInstance(ILight light, float screenSpaceSize)
            {
                LightSizePair instance = GetInstanceFromBuffer();
                instance.Light = light;
                instance.ScreenSpaceSize = screenSpaceSize;
                return instance;
            }

            public static void ReleaseAllInstances()
            {
                usedInstances = 0;
            }

            private static LightSizePair GetInstanceFromBuffer()
            {
                LightSizePair instace = null;
                Int32 instaceCount = instaces.Count;

                // Reuses a pooled pair past the used count if one exists, otherwise allocates and
                // adds one, so the pool grows only to the most pairs handed out between two
                // releases.
                if (instaceCount > usedInstances)
                {
                    instace = instaces[usedInstances];
                    ++usedInstances;
                }
                else
                {
                    instace = new LightSizePair();
                    instaces.Add(instace);
                    ++usedInstances;
                }

                return instace;
            }
        }

        private class LightComparer : IComparer<LightSizePair>
        {
            #region IComparer<LightSizePair> Members

            /// <summary>
            /// Orders pairs by descending screen-space size: a smaller x returns 1, so sizes 0.5
            /// and 0.2 sort as 0.5 then 0.2. Identical pairs, null pairs, pairs for the same light
            /// and sizes equal within float.Epsilon all compare as equal.
            /// </summary>
            public Int32 Compare(LightSizePair x, LightSizePair y)
            {
                if (Object.ReferenceEquals(x, y) || Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                {
                    return 0;
                }

                if ((Object)x.Light == (Object)y.Light)
                {
                    return 0;
                }

                if (x.ScreenSpaceSize == y.ScreenSpaceSize || Math.Abs(x.ScreenSpaceSize - y.ScreenSpaceSize) <= float.Epsilon)
                {
                    return 0;
                }

                if (x.ScreenSpaceSize < y.ScreenSpaceSize)
                {
                    return 1;
                }

                return -1;
            }

            #endregion
        }

        /// <summary>
        /// Supplies the camera used for culling and sizing, and the render services that give the
        /// maximum light count.
        /// </summary>
        private readonly PrimaryRenderWorkingSet owner;
        private List<LightSizePair> lightsInView = new List<LightSizePair>();
        private List<ILight> activeLights = new List<ILight>();
        /// <summary>
        /// The light kept as main light after the previous PreProcess call; it is compared against
        /// the new front light to keep the front light stable.
        /// </summary>
        private ILight previousMainLight;
        private ILight shadowCasterLight;

        internal LightCollection(PrimaryRenderWorkingSet owner)
        {
            this.owner = owner;
        }

        internal void PreProcess(List<ILight> allLights)
        {
            // Every pooled pair from the previous call becomes reusable again; lightsInView was
            // already emptied at the end of that call.
            LightSizePair.ReleaseAllInstances();

            this.lightsInView.Clear();

            for (Int32 i = 0; i < allLights.Count; i++)
            {
                ILight light = allLights[i];

                // Point lights with a NaN or infinite position are skipped before any
                // bounding-volume test.
                if (light is PointLightSceneNode && (IsVectorNan(((light as PointLightSceneNode).Position)) || IsVectorInfinite((light as PointLightSceneNode).Position)))
                {
                    continue;
                }

                if (light.BoundingVolume.IsInsideView(this.owner.Camera))
                {
                    this.lightsInView.Add(LightSizePair.GetNewInstance(light, light.BoundingVolume.GetScreenSpaceSize(this.owner.Camera)));
                }
            }

            this.lightsInView.Sort(new LightComparer());
            this.activeLights.Clear();

            Int32 maxLightCount = this.owner.RenderServices.RenderParameters.MaximumNumberOfLights;

            // Takes the largest lights up to the limit; a limit of zero or less leaves no active
            // lights.
            for (Int32 i = 0; i < lightsInView.Count && i < maxLightCount; i++)
            {
                this.activeLights.Add(this.lightsInView[i].Light);
            }

            this.shadowCasterLight = null;

            // Because the list is sorted largest first, the first shadow caster found is the
            // largest one within the limit; shadow casters cut by the limit are not considered.
            for (Int32 i = 0; i < this.activeLights.Count; ++i)
            {
                ILight light = this.activeLights[i];

                if (light.ShadowCastingEnabled)
                {
                    this.shadowCasterLight = light;
                    break;
                }
            }

            if (shadowCasterLight != null)
            {
                // Moves the shadow caster to index 0 so it becomes the main light.
                this.activeLights.Remove(this.shadowCasterLight);
                this.activeLights.Insert(0, this.shadowCasterLight);
            }

            if (this.previousMainLight != null && this.activeLights.Count > 0)
            {
                ILight mainLight = this.activeLights[0];

                // see if the previous main light is still in the collection.
                if (this.activeLights.Contains(this.previousMainLight))
                {
                    // are they both shadow casters of both non-shadow casters ?
                    if ((this.previousMainLight.ShadowCastingEnabled && mainLight.ShadowCastingEnabled) ||
                        (!this.previousMainLight.ShadowCastingEnabled && !mainLight.ShadowCastingEnabled))
                    {
                        // If the new front light has size 0.4, a previous main light of size 0.32
                        // exceeds 0.3 and is moved back to the front, while one of size 0.28 is
                        // not.
                        float previousMainLightSize = this.previousMainLight.BoundingVolume.GetScreenSpaceSize(this.owner.Camera);
                        float mainLightSize = activeLights[0].BoundingVolume.GetScreenSpaceSize(this.owner.Camera);

                        // is the old main light close enough to be a candidate for the new main light ?
                        if (previousMainLightSize > mainLightSize * 0.75f)
                        {
                            this.activeLights.Remove(this.previousMainLight);
                            this.activeLights.Insert(0, this.previousMainLight);

                            // A shadow-casting previous main light can only displace a
                            // shadow-casting front light here, so it also takes over as the shadow
                            // caster.
                            if (this.previousMainLight.ShadowCastingEnabled)
                            {
                                this.shadowCasterLight = this.previousMainLight;
                            }
                        }
                    }
                }
            }

            // Remembers the shadow caster if there is one, otherwise the front light, for the next
            // call; with no active lights this is cleared.
            if (this.activeLights.Count > 0)
            {
                if (this.shadowCasterLight != null)
                {
                    this.previousMainLight = this.shadowCasterLight;
                }
                else
                {
                    this.previousMainLight = this.activeLights[0];
                }
            }
            else
            {
                this.previousMainLight = null;
            }

            // Emptied so the list holds no pooled pairs between calls; the pairs themselves stay
            // in the static pool.
            this.lightsInView.Clear();
        }

        public IList<ILight> ActiveLights
        {
            // Returns the internal list itself, which the next PreProcess call clears and refills.
            get { return this.activeLights; }
        }

        public ILight ShadowCasterLight
        {
            get { return this.shadowCasterLight; }
        }

        private static bool IsVectorNan(Vector3 vector)
        {
            if (float.IsNaN(vector.X) || float.IsNaN(vector.Y) || float.IsNaN(vector.Z))
            {
                return true;
            }

            return false;
        }

        private static bool IsVectorInfinite(Vector3 vector)
        {
            if (float.IsInfinity(vector.X) || float.IsInfinity(vector.Y) || float.IsInfinity(vector.Z))
            {
                return true;
            }

            return false;
        }

    }
}
