/*
 * Registers sound actions with the physics collision manager once, at construction. An action is
 * added for each ordered pair of materials whose graph entry for hit contacts is not null. When
 * such a pair collides, the action plays that pair's cue at the contact point. It does this
 * through a small emitter that holds a copy of the point. Registration runs only from the
 * constructor, so later changes to the graph are not picked up here.
 */
using FreedomQuest.Common.Services;
using SyroZo.Audio;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Common.Physics
{
	public class CollisionSoundManager
	{
        private GameServices gameServices;
        private CollisionMaterialGraph<string> cueNameGraph;

        public CollisionSoundManager(GameServices gameServices, CollisionMaterialGraph<string> cueNameGraph)
        {
            this.gameServices = gameServices;
            this.cueNameGraph = cueNameGraph;

            Initialize();
        }

        /// <summary>
        /// This method initializes all the CollisionActions
        /// which are required to play sounds when collision occurs.
        /// </summary>
        private void Initialize()
        {
            // Both loops cover every material, so each ordered pair is looked up on its own,
            // including a material paired with itself. Pairs whose hit lookup returns null get no
            // action.
            foreach (string matA in cueNameGraph.MaterialIds)
            {
                CollisionActionManager actionManager = gameServices.PhysicsServices.CollisionManager.ActionManager;
                foreach (string matB in cueNameGraph.MaterialIds)
                {
                    string cueName = cueNameGraph.GetObject(matA, matB, ContactType.Hit);
                    if (cueName != null)
                    {
                        actionManager.SetMaterialCollisionAction(
                            matA, matB,
                            new CollisionSoundAction(
                                gameServices.AudioServices.AudioManager, cueName));
                    }
                }
            }
        }

        /// <summary>
        /// Holds the audio manager and one cue name per registered material pair. Nothing is
        /// created per collision except the emitter.
        /// </summary>
        private class CollisionSoundAction : ICollisionAction
        {
            private AudioManager audioManager;
            private string cueName;

            public CollisionSoundAction(AudioManager audioManager, string cueName)
            {
                this.audioManager = audioManager;
                this.cueName = cueName;
            }

            public void Run(ExtendedContactData contact)
            {
                // Only hit contacts play the cue; any other contact type that reaches this action
                // returns without sound.
                if (contact.CollisionType != ContactType.Hit)
                    return;

                audioManager.Play3DCue(cueName, new CollisionAudioEmitter(contact));
            }

            #region CollisionAudioEmitter class

            /// <summary>
            /// Fixed-orientation, motionless emitter placed at one point of contact.
            /// </summary>
            private class CollisionAudioEmitter : IAudioEmitter
            {
                private Vector3 position;
                public CollisionAudioEmitter(ExtendedContactData contact)
                {
                    // Vector3 is a value type, so the impact point is copied here and stays the
                    // same even if the contact data is reused afterwards.
                    position = contact.ContactPoint;
                }

                public Vector3 Forward
                {
                    get { return Vector3.Forward; }
                }

                public Vector3 Position
                {
                    get { return position; }
                }

                public Vector3 Up
                {
                    get { return Vector3.Up; }
                }

                public Vector3 Velocity
                {
                    get { return Vector3.Zero; }
                }
            }

            #endregion
        }
	}
}
