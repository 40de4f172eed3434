/*
 * Runs the logic of a scene where the player takes dynamite from a rack and sets it on a laser
 * prison machine, and where a talk object is turned into talking with the Dorooch character.
 * PrepareForEntering hooks the navigation manager's interaction event and disables the placeholder
 * item that later supplies the dynamite's placement. The handler reads the id of the touched
 * object and of whatever is in the player's hand, then routes to one of three actions. Both
 * picking up and placing stop once an IgnitableDynamite item is present in the scene, so the
 * dynamite can be placed only once.
 */
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Episode101.Characters;

namespace FreedomQuest.Episode101.Scenes
{
    internal class Scene0013 : BaseScene
    {
        private const string dynamiteId = "Dynamite";

        public Scene0013(string sceneId)
            : base(sceneId)
        {
        }

        public override void PrepareForEntering(SceneExitingData sceneExitingData)
        {
            base.PrepareForEntering(sceneExitingData);
            // The handler unsubscribes itself the first time an interaction arrives while another
            // scene is current.
            this.GameStateManager.NavigationManager.AnInteractionOccured += this.OnAnInteractionOccured;
            // Disabled because the placeholder only marks a position: PutDynamiteOnMachine copies
            // its world transformation.
            this.Items["DynamitePlaceHolder"].ThisEnabled = false;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            Item torch = this.Items["Torch"];
        }

        private void OnAnInteractionOccured(object sender, InteractionEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                // A subscription left over from an earlier visit: it is detached and the
                // interaction is ignored.
                this.GameStateManager.NavigationManager.AnInteractionOccured -= OnAnInteractionOccured;
                return;
            }

            PhysicalGameObject interactableObject = e.InteractableObject as PhysicalGameObject;
            // Both ids default to empty strings, so when there is no matching object or nothing in
            // hand, the switches below simply match nothing.
            string id = "";
            if(interactableObject != null)
            {
                id = interactableObject.ItemProperties.Id;
            }
            string objectInHandId = "";
            // The hand can hold either an item or a character, and each keeps its id in a
            // different properties object.
            if (this.Characters.PlayerCharacter.ObjectInHandManager.Object is Item)
            {
                objectInHandId = (this.Characters.PlayerCharacter.ObjectInHandManager.Object as Item).ItemProperties.Id;
            }
            else if (this.Characters.PlayerCharacter.ObjectInHandManager.Object is Character)
            {
                objectInHandId = (this.Characters.PlayerCharacter.ObjectInHandManager.Object as Character).CharacterProperties.Id;
            }

            switch (e.Interaction)
            {
                case Interactions.UseObjectInWorld:
                    switch (id)
                    {
                        case "DynamiteRack":
                            this.PickupDynamite();
                            break;
                        case "DoroochTalkObject":
                            this.TalkToDorooch();
                            break;
                    }
                    break;
                case Interactions.UseObjectInHandOnAnother:
                    switch (id)
                    {
                        case "LaserPrisonMachine":
                            // Only dynamite in hand triggers placement; any other object used on
                            // the machine is ignored here.
                            if (objectInHandId == dynamiteId)
                            {
                                this.PutDynamiteOnMachine();
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Redirects the talk object into a talk interaction with the Dorooch character, as if the
        /// player had chosen that character directly.
        /// </summary>
        private void TalkToDorooch()
        {
            Character dorooch = this.Characters["Dorooch"];
            InteractionProperties interactionProperties = new InteractionProperties(Interactions.TalkToCharacterInWorld, dorooch, null, null);
            this.GameStateManager.NavigationManager.ImitateInteraction(interactionProperties);
        }

        /// <summary>
        /// Hands out at most one dynamite at a time. Each guard below returns early, and only when
        /// all of them pass is a new item spawned at the pickup locator and picked up through an
        /// imitated interaction.
        /// </summary>
        private void PickupDynamite()
        {
            Tag tag = this.Characters["Tag"] as Tag;

            // If the dynamite exists in the inventory we IGNORE the call
            if (tag.ObjectsInInventoryManager.HasObject(dynamiteId))
            {
                return;
            }

            // if dynamite exists in object in hand we IGNORE the call
            if (tag.ObjectInHandManager.Object != null &&
                tag.ObjectInHandManager.Object is Item &&
                (tag.ObjectInHandManager.Object as Item).ItemProperties.Id == dynamiteId)
            {
                return;
            }

            // if lasers are off we IGNORE the call
            if (SceneGameObjects["Scene0012_LaserBeams"] == null ||
                !SceneGameObjects["Scene0012_LaserBeams"].Enabled)
            {
                return;
            }

            // if dynamite is already handled by the Ignitable we IGNORE the call
            if (this.Items["IgnitableDynamite"] != null)
            {
                return;
            }

            Item dynamite = this.GameServices.GameEntityFactory.CreateItem(dynamiteId);

            dynamite.ThisEnabled = true;
            ((IPickableObject)dynamite).PhysicsMode = PhysicsModes.Off;
            dynamite.WorldTransformation = this.Locators["DynamitePickupPosition"].WorldTransformation;
            this.Items.Add(dynamite);

            InteractionProperties interactionProperties = new InteractionProperties(Interactions.PickupObjectInWorld, dynamite, tag.ObjectInHandManager.Object, null);
            this.GameStateManager.NavigationManager.ImitateInteraction(interactionProperties);
        }

        /// <summary>
        /// Swaps the carried dynamite for a separate IgnitableDynamite item at the placeholder's
        /// position; the carried object is disabled and the hand is cleared rather than the object
        /// being moved.
        /// </summary>
        private void PutDynamiteOnMachine()
        {
            // if dynamite is already handled by the Ignitable we IGNORE the call
            if (this.Items["IgnitableDynamite"] != null)
            {
                return;
            }

            // The object has to be read from the hand here, before ObjectInHand is cleared on the
            // next step.
            this.Characters.PlayerCharacter.ObjectInHandManager.Object.ThisEnabled = false;
            this.Characters.PlayerCharacter.GameplayProperties.ObjectInHand = null;
            Item ignitableDynamite = this.GameServices.GameEntityFactory.CreateItem("IgnitableDynamite");
            ignitableDynamite.WorldTransformation = this.Items["DynamitePlaceHolder"].WorldTransformation;
            ignitableDynamite.ThisEnabled = true;
            this.Items.Add(ignitableDynamite);
        }
    }
}
