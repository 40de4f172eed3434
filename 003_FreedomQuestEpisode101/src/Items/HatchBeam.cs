/*
 * Holds an item's first animation frozen at its start for the first half unit of update time, then
 * plays it once at half speed.
 */
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Services;
using SyroZo.ContentObjects.AnimationPipeline;
using FreedomQuest.Common.SaveLoad;
using Tools.ContentObjects.GameObjectsPipeline;

namespace FreedomQuest.Episode101.Items
{
    class HatchBeam : Item
    {
        private AnimationController animationController;
        private float time;

        public HatchBeam(GameObjectData data, GameServices gameServices)
            : base(data, gameServices)
        {
            // Looks up the controller keyed by the name of the model's first animation; IsLooping
            // false makes it play a single time.
            animationController = GraphicalObject.ModelSceneNode.AnimationControllers[GraphicalObject.ModelSceneNode.Animations[0].Name] as AnimationController;
            animationController.IsLooping = false;
            animationController.ElapsedTimeInSeconds = 0;

            //### Initial animation should start suspended. 
            animationController.SpeedFactor = 0;

            this.CurrentAnimation = animationController;
        }

        public override SaveDataNode GetSaveData()
        {
            return base.GetSaveData();
        }

        protected override void OnUpdate(float elapsedTime)
        {
            time += elapsedTime;
            // time keeps growing past the threshold, so SpeedFactor is set to .5 again on every
            // later update.
            if (time > .5f)
                animationController.SpeedFactor = .5f;

            base.OnUpdate(elapsedTime);
        }
    }
}
