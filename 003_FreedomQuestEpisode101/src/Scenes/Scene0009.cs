/*
 * Makes this scene exit through entry "6" once the player interacts with the item whose id is
 * "SecretRoomKeyPad". Entering disables that entry and subscribes to navigation interactions. The
 * handler sets a flag that CheckForExiting turns into an exit carrying only the player.
 */
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Services;
using FreedomQuest.Episode101.Characters;
using SyroZo.Physics;
using SyroZo.SceneManagement;
using FreedomQuest.Episode101.Items;

namespace FreedomQuest.Episode101.Scenes
{
    class Scene0009 : BaseScene
    {
        private bool isExitingScene;
        public Scene0009(string sceneId) : base(sceneId)
        {
        }
        public override void PrepareForEntering(SceneExitingData sceneExitingData)
        {
            base.PrepareForEntering(sceneExitingData);
            this.Entries["6"].ThisEnabled = false;
            this.GameStateManager.NavigationManager.AnInteractionOccured += OnAnInteractionOccured;
        }
        public override bool CheckForExiting(SceneExitingData sceneExitingData)
        {
            if (isExitingScene)
            {
                // Any characters queued by the base logic are dropped, so only the player leaves.
                sceneExitingData.CharactersExitingTheScene.Clear();
                sceneExitingData.CharactersExitingTheScene.Add(Characters.PlayerCharacter);
                sceneExitingData.UsedSceneEntryProperties = this.Entries["6"].SceneEntryProperties;
                return true;
            }
            return false;
        }
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
        }
        private void OnAnInteractionOccured(object sender, InteractionEventArgs e)
        {
            // The handler unsubscribes itself on the first interaction after another scene becomes
            // current, so it stays attached until then.
            if (this.GameStateManager.CurrentScene != this)
            {
                this.GameStateManager.NavigationManager.AnInteractionOccured -= OnAnInteractionOccured;
                return;
            }

            if (e.InteractableObject is Item && (e.InteractableObject as Item).ItemProperties.Id == "SecretRoomKeyPad")
            {
                isExitingScene = true;
            }
        }
    }
}
