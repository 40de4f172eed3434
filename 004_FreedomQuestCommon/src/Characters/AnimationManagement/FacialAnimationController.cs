/*
 * Blends a character's facial animations by expression and by whether it is talking. Each
 * registered animation is wrapped in a linear InterpolationController, filed under its expression
 * in an idle or talk AnimationCollection, and added to a shared MultiBlendController at weight 0.
 * BlendTo records the wanted expression and talk state. Each Update advances every wrapped
 * controller and then blends toward a random pick from the matching collection. Bone queries and
 * the blend-list accessors pass straight through to the blend controller.
 */
using System;
using System.Collections.Generic;
using FreedomQuest.Common.Characters;

using SyroZo.ContentObjects.AnimationPipeline;

using Microsoft.Xna.Framework;

namespace FreedomQuest.Common.Characters.AnimationManagement
{
    class FacialAnimationController : IAnimationController, IMultiBlendController
    {
        /// <summary>
        /// Holds every animation from both sets, so all of them keep advancing even while weighted
        /// 0.
        /// </summary>
        private MultiBlendController blendController = new MultiBlendController();
        /// <summary>
        /// Several animations may share one expression; the collection picks among them at random.
        /// </summary>
        private Dictionary<FacialExpressions, AnimationCollection> idleFacialExpressions = new Dictionary<FacialExpressions, AnimationCollection>();
        private Dictionary<FacialExpressions, AnimationCollection> talkFacialExpressions = new Dictionary<FacialExpressions, AnimationCollection>();

        private FacialExpressions expression;
        private Boolean isTalking;
        private float blendDuration = 0.5f;

        public FacialAnimationController()
        {
        }

        public void AddIdleExpressionAnimation(FacialExpressions facialExpression, AnimationInfo animationInfo)
        {
            AnimationCollection animationCollection = null;
            // The first animation for an expression creates its collection; later ones join it.
            if (!this.idleFacialExpressions.TryGetValue(facialExpression, out animationCollection))
            {
                animationCollection = new AnimationCollection();
                this.idleFacialExpressions[facialExpression] = animationCollection;
            }


            IAnimationController animationController = new InterpolationController(animationInfo, InterpolationMethod.Linear);
            // The same controller object goes into both the collection and the blend list, so
            // whatever the collection picks is already weighted by the blend controller.
            animationCollection.AddAnimation(animationController as AnimationController);
            this.blendController.ControllerWeightDictionary.Add(animationController, 0);
        }

        public void AddTalkExpressionAnimation(FacialExpressions facialExpression, AnimationInfo animationInfo)
        {
            AnimationCollection animationCollection = null;
            if (!this.talkFacialExpressions.TryGetValue(facialExpression, out animationCollection))
            {
                animationCollection = new AnimationCollection();
                this.talkFacialExpressions[facialExpression] = animationCollection;
            }

            InterpolationController animationController = new InterpolationController(animationInfo, InterpolationMethod.Linear);
            animationCollection.AddAnimation(animationController as AnimationController);
            this.blendController.ControllerWeightDictionary.Add(animationController, 0);
        }

        public void BlendTo(FacialExpressions expression, Boolean isTalking, float blendDuration)
        {
            this.expression = expression;
            this.isTalking = isTalking;
        }

        public void Update(float elapsedTime)
        {
            // Nothing happens until both the idle and the talk sets hold at least one expression,
            // even though only one of them is used per frame.
            if (this.idleFacialExpressions.Count == 0 || this.talkFacialExpressions.Count == 0)
            {
                return;
            }


            for (int i = 0; i < this.blendController.Controllers.Count; i++)
            {
                // Both Add methods register only InterpolationController instances, so the cast
                // holds for controllers added through this class.
                InterpolationController controller = this.blendController.Controllers[i] as InterpolationController;

                controller.Update(elapsedTime);
            }

            IAnimationController customController = null;
            AnimationCollection activeCollection = null;
            if (this.isTalking)
            {
                // Keeps the current blend if the current expression has no animation in the
                // active set.
                this.talkFacialExpressions.TryGetValue(this.expression, out activeCollection);
            }
            else
            {
                this.idleFacialExpressions.TryGetValue(this.expression, out activeCollection);
            }
            if (activeCollection == null)
            {
                return;
            }
            // A random pick is requested every frame; the 0.5 blendDuration field is used both for
            // the pick and for the blend, and elapsedTime is passed on to the blend controller.
            customController = activeCollection.GetRandom(this.blendDuration);
            this.blendController.BlendTo(customController, this.blendDuration, elapsedTime);
        }

        #region IAnimationController Members

        public event EventHandler AnimationTracksChanged;

        private void RaiseAnimationTracksChanged()
        {
            if (this.AnimationTracksChanged != null)
                this.AnimationTracksChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Answered by the blend controller over all registered animations.
        /// </summary>
        public Boolean ContainsAnimationTrack(BonePose pose)
        {
            return this.blendController.ContainsAnimationTrack(pose);
        }

        public Matrix GetBoneCurrentTransform(BonePose pose)
        {
            return this.blendController.GetBoneCurrentTransform(pose);
        }

        #endregion

        #region IMultiBlendController Members

        /// <summary>
        /// Explicit implementation: the weight dictionary is reachable only through an
        /// IMultiBlendController reference.
        /// </summary>
        IDictionary<IAnimationController, float> IMultiBlendController.ControllerWeightDictionary { get { return this.blendController.ControllerWeightDictionary; } }


        public IList<IAnimationController> Controllers
        {
            get { return this.blendController.Controllers; }
        }

        public float this[IAnimationController controller]
        {
            get { return this.blendController[controller]; }
        }

        #endregion
    }
}
