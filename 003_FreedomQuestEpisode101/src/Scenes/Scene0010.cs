/*
 * Sets up a scene on entry and advances its beetles on each update after the base update; on entry
 * Vee cannot be thrown and casts no light shadow, and the Scene0009 portal window is deactivated.
 */
using Microsoft.Xna.Framework;

using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;

using SyroZo.Physics;
using SyroZo.UI.Forms;
using FreedomQuest.Common.CameraDirecting;
using SyroZo.Audio;
using SyroZo.Utilities.Core;

namespace FreedomQuest.Episode101.Scenes
{
    class Scene0010 : BaseScene
    {
        public Scene0010(string sceneId) 
            : base(sceneId)
        {
        }

		public override void PrepareForEntering(SceneExitingData sceneExitingData)
		{
			base.PrepareForEntering(sceneExitingData);

            if (this.IsFirstTime)
            {
                this.GameStateManager.CameraDirector.GameCamera.FadeIn(0.0f);
            }

            if (this.Vee != null)
            {
                Vee.CanBeThrown = false;
                Vee.LightCastsShadow = false;
            }
            // The as cast gives null for any other type, so this object must be a PortalWindow for
            // the next line to work.
            PortalWindow portalWindow = this.SceneGameObjects["Scene0009_PortalWindow"] as PortalWindow;
            portalWindow.IsPortalActivated = false;

            SceneGameObject gameObject = this.SceneGameObjects["Scene0009"];
            // Beetles are set up with ray occluders built from the Scene0009 object.
            InitializeBeetles(GetRayOccluders(new PhysicalGameObject[] { gameObject }));
		}

		protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);

            UpdateBeetles(elapsedTime);
		}
    }
}
