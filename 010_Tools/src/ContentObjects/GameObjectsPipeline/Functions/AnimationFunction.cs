using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.SceneManagement.RenderableNodes;

namespace Tools.ContentObjects.GameObjectsPipeline.Functions
{
    /// <summary>
    /// A function of one model: while its animation clip drives the root bone, its value is the
    /// curve at the clip's time; otherwise it is 0.
    /// </summary>
    public class AnimationFunction : IFunction
    {
        FunctionData data;
        ModelSceneNode modelSceneNode;
        float currentValue;

        /// <summary>
        /// Creates the function of the given definition for a model.
        /// </summary>
        public AnimationFunction(FunctionData data, ModelSceneNode modelSceneNode)
        {
            this.data = data;
            this.modelSceneNode = modelSceneNode;
        }

        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        public string Name
        {
            get { return data.Name; }
        }

        /// <summary>
        /// Gets the value computed by the last <see cref="Update"/>.
        /// </summary>
        public float CurrentValue
        {
            get { return currentValue; }
        }

        /// <summary>
        /// Computes the value for the current frame.
        /// </summary>
        public void Update()
        {
            currentValue = 0f;
            if (modelSceneNode.BonePoses.Count > 0)
            {
                Evaluate(modelSceneNode.BonePoses[0].CurrentController);
            }
        }

        /// <summary>
        /// Looks for the clip in the controller and in the blended controllers that have weight.
        /// </summary>
        bool Evaluate(IAnimationController controller)
        {
            AnimationController animation = controller as AnimationController;
            if (animation != null && animation.AnimationSource.Name == data.AnimationName)
            {
                currentValue = Sample(animation.ElapsedTimeInSeconds);
                return true;
            }
            IMultiBlendController blend = controller as IMultiBlendController;
            if (blend != null)
            {
                foreach (IAnimationController blended in blend.Controllers)
                {
                    if (blend[blended] > 0f && Evaluate(blended))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Interpolates the curve linearly; before the first key and after the last the end
        /// values hold.
        /// </summary>
        float Sample(float time)
        {
            if (data.Keys.Count == 0)
            {
                return 0f;
            }
            if (time <= data.Keys[0].X)
            {
                return data.Keys[0].Y;
            }
            for (int i = 1; i < data.Keys.Count; i++)
            {
                if (time <= data.Keys[i].X)
                {
                    float amount = (time - data.Keys[i - 1].X) / (data.Keys[i].X - data.Keys[i - 1].X);
                    return data.Keys[i - 1].Y + (data.Keys[i].Y - data.Keys[i - 1].Y) * amount;
                }
            }
            return data.Keys[data.Keys.Count - 1].Y;
        }
    }
}
