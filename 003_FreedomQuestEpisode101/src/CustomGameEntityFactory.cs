/*
 * Turns content ids into the episode's own game objects. Each override upper-cases the id,
 * compares it with fixed names and constructs the matching scene, scene object, item or character,
 * and hands any other id to the base GameEntityFactory. Every object built gets the shared
 * GameServices, and a few item and character types also get the GameStateManager kept from
 * construction. Because upper-cased ids are compared against upper-case literals, content may
 * spell an id in any letter case.
 */
using System;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Entities;
using Tools.ContentObjects.GameObjectsPipeline;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Logic;

namespace FreedomQuest.Episode101
{
    class CustomGameEntityFactory : GameEntityFactory
    {
        /// <summary>
        /// Kept only to pass on to the items and characters whose constructors take it; the factory
        /// itself never calls it.
        /// </summary>
        GameStateManager gameStateManager;

        /// <summary>
        /// The manager is stored as given, with no null check.
        /// </summary>
        public CustomGameEntityFactory(GameServices gameServices, GameStateManager gameStateManager)
            : base(gameServices)
        {
            this.gameStateManager = gameStateManager;
        }

        /// <summary>
        /// Scene ids SCENE0000 through SCENE0013 map to the episode's scene classes. The id is
        /// passed to the constructor as received, not upper-cased, so "scene0004" builds a
        /// Scene0004 named "scene0004".
        /// </summary>
        public override Scene CreateScene(string id)
        {
            // ToUpper on a null id throws, so callers must pass a non-null id.
            switch (id.ToUpper())
            {
                case "SCENE0000":
                    return new Scenes.Scene0000(id);

                case "SCENE0001":
                    return new Scenes.Scene0001(id);

                case "SCENE0002":
                    return new Scenes.Scene0002(id);

                case "SCENE0003":
                    return new Scenes.Scene0003(id);

                case "SCENE0004":
                    return new Scenes.Scene0004(id);

                case "SCENE0005":
                    return new Scenes.Scene0005(id);

                case "SCENE0006":
                    return new Scenes.Scene0006(id);

                case "SCENE0007":
                    return new Scenes.Scene0007(id);

                case "SCENE0008":
                    return new Scenes.Scene0008(id);

                case "SCENE0009":
                    return new Scenes.Scene0009(id);

                case "SCENE0010":
                    return new Scenes.Scene0010(id);

                case "SCENE0011":
                    return new Scenes.Scene0011(id);

                case "SCENE0012":
                    return new Scenes.Scene0012(id);

                case "SCENE0013":
                    return new Scenes.Scene0013(id);

                // Any id not listed, including near matches such as "SCENE0014", falls through to
                // the base factory.
                default:
                    return base.CreateScene(id);
            }
        }

        /// <summary>
        /// Chooses by the item id carried in the data. These ids carry a scene prefix, so fans in
        /// two scenes map to the separate classes Scene0005Fan and Scene0008Fan.
        /// </summary>
        public override SceneGameObject CreateSceneGameObject(GameObjectData gameObjectData)
        {
            switch (gameObjectData.ItemProperties.Id.ToUpper())
            {
                case "SCENE0002_HOLECAP":
                    return new Scenes.HoleCap(gameObjectData, GameServices);

                case "SCENE0005_FAN":
                    return new Scenes.Scene0005Fan(gameObjectData, GameServices);

                case "SCENE0002_AIRWAY":
                    return new Scenes.AirWay(gameObjectData, GameServices);

                case "SCENE0006_PORTALDOOR":
                    return new Scenes.PortalDoor(gameObjectData, GameServices);

                case "SCENE0007_SAFEDOOR":
                    return new Scenes.Scene0007_SafeDoor(gameObjectData, GameServices);

                case "SCENE0007_CABLEPARTICLE":
                    return new Scenes.Scene0007_CableParticle(gameObjectData, GameServices);

                // Both scenes' portal windows share one class, and each instance is told apart
                // only by the data it receives.
                case "SCENE0007_PORTALWINDOW":
                case "SCENE0009_PORTALWINDOW":
                    return new Scenes.PortalWindow(gameObjectData, GameServices);

                case "SCENE0008_FAN":
                    return new Scenes.Scene0008Fan(gameObjectData, GameServices);
                case "SCENE0011_WAGON":
                    return new Scenes.Wagon(gameObjectData, GameServices);
                default:
                    return base.CreateSceneGameObject(gameObjectData);
            }
        }

        /// <summary>
        /// Items are matched on the same ItemProperties.Id field as scene objects, and several
        /// numbered ids collapse into one class; for example, FAN1 and FAN2 both build Fan.
        /// </summary>
        public override Item CreateItem(GameObjectData gameObjectData)
        {
            switch (gameObjectData.ItemProperties.Id.ToUpper())
            {
                case "ARTWORKOBJECT":
                    return new Items.ArtworkObject(gameObjectData, GameServices);

                case "HATCHBEAM":
                    return new Items.HatchBeam(gameObjectData, GameServices);

                case "PORTALCONNECTORPLACEHOLDER":
                    return new Items.PortalConnectorPlaceHolder(gameObjectData, GameServices);

                case "MECHANICALFLY1":
                    return new Items.MechanicalFly1(gameObjectData, GameServices);

                case "MECHANICALFLY2":
                    return new Items.MechanicalFly2(gameObjectData, GameServices);

                case "FAN1":
                case "FAN2":
                    return new Items.Fan(gameObjectData, GameServices);

                case "SLIDERBUTTON1":
                case "SLIDERBUTTON2":
                case "SLIDERBUTTON3":
                    return new Items.SliderButton(gameObjectData, GameServices);

                case "METALBOX1":
                    return new Items.MetalBox(gameObjectData, GameServices);

                case "LASEREMITTER1":
                case "LASEREMITTER2":
                case "LASEREMITTER3":
                    return new Items.LaserEmitter(gameObjectData, GameServices);

                case "PORTALMAP":
                    return new Items.PortalMap(gameObjectData, GameServices);

                case "SKY":
                    return new Items.Sky(gameObjectData, GameServices);

                // Boulder, its pieces, BrokenSmallRobot and IgnitedTorch are the item types here
                // that also receive the GameStateManager.
                case "BOULDER":
                    return new Items.Boulder(gameObjectData, GameServices, gameStateManager);

                case "BOULDER_PIECE1":
                case "BOULDER_PIECE2":
                case "BOULDER_PIECE3":
                case "BOULDER_PIECE4":
                case "BOULDER_PIECE5":
                    return new Items.BoulderPiece(gameObjectData, GameServices, gameStateManager);

                case "BROKENSMALLROBOT":
                    return new Items.BrokenSmallRobot(gameObjectData, GameServices, gameStateManager);

                case "BEETLE":
                    return new Items.Beetle(gameObjectData, GameServices);

                case "IGNITEDDYNAMITE":
                    return new Items.IgnitedDynamite(gameObjectData, GameServices);

                case "IGNITEDTORCH":
                    return new Items.IgnitedTorch(gameObjectData, GameServices, gameStateManager);

                default:
                    return base.CreateItem(gameObjectData);
            }
        }

        /// <summary>
        /// Characters are matched on CharacterProperties.Id rather than ItemProperties.Id. That
        /// property is dereferenced directly, so data passed here must carry character properties.
        /// </summary>
        public override Character CreateCharacter(GameObjectData gameObjectData)
        {
            switch (gameObjectData.CharacterProperties.Id.ToUpper())
            {
                case "TAG":
                    return new Characters.Tag(gameObjectData, GameServices);

                case "VEE":
                    return new Characters.Vee(gameObjectData, GameServices, gameStateManager);

                // FLYINGROBOT2 is kept out of this group because it builds FlyingRobotWithKeyCard.
                // Among the characters, only Vee gets the GameStateManager.
                case "FLYINGROBOT1":
                case "FLYINGROBOT3":
                case "FLYINGROBOT4":
                    return new Characters.FlyingRobot(gameObjectData, GameServices);

                case "FLYINGROBOT2":
                    return new Characters.FlyingRobotWithKeyCard(gameObjectData, GameServices);

                case "LITTLEROBOT":
                    return new Characters.LittleRobot(gameObjectData, GameServices);

                case "GUARDROBOT":
                    return new Characters.GuardRobot(gameObjectData, GameServices);

                default:
                    return base.CreateCharacter(gameObjectData);
            }
        }
    }
}
