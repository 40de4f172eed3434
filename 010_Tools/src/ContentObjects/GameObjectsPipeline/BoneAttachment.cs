/*
 * Keeps a bone and a fixed offset, and on each set of CombinedTransform stores that placement and
 * passes it to the callback given at construction. The sound emitter position and axes are read
 * from the last stored placement, so they come from an all-zero matrix until the first set.
 * Velocity is always zero.
 */
using System;
using Microsoft.Xna.Framework;
using SyroZo.Audio;
using SyroZo.ContentObjects.AnimationPipeline;

namespace Tools.ContentObjects.GameObjectsPipeline
{
    /// <summary>
    /// A point that follows a bone of a model in world space, hands each new placement to a
    /// callback, and can be the emitter of a 3D sound.
    /// </summary>
    internal class BoneAttachment : IAttachable, IAudioEmitter
    {
        BonePose bone;
        Matrix offset;
        Matrix combinedTransform;
        Action<Matrix> moved;

        public BoneAttachment(BonePose bone, Matrix offset, Action<Matrix> moved)
        {
            this.bone = bone;
            this.offset = offset;
            this.moved = moved;
        }

        public BonePose AttachedBone
        {
            get { return bone; }
        }

        public Matrix LocalTransform
        {
            get { return offset; }
        }

        public bool IsAbsolute
        {
            get { return true; }
        }

        public Matrix CombinedTransform
        {
            get { return combinedTransform; }
            // The value is stored before the callback runs, so a callback that reads Position
            // already sees the new placement.
            set
            {
                combinedTransform = value;
                // A null callback is allowed; the placement is then only stored.
                if (moved != null)
                {
                    moved(value);
                }
            }
        }

        public Vector3 Position
        {
            get { return combinedTransform.Translation; }
        }

        public Vector3 Forward
        {
            get { return combinedTransform.Forward; }
        }

        public Vector3 Up
        {
            get { return combinedTransform.Up; }
        }

        public Vector3 Velocity
        {
            get { return Vector3.Zero; }
        }
    }
}
