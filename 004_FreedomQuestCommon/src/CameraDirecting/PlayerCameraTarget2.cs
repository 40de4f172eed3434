/*
 * Tracks a character for the camera by rebuilding an axis-aligned box around a point raised above
 * the character's world position each time Update runs. BoundingVolume exposes that box. Until the
 * first Update it holds a default BoundingBox.
 */
using Microsoft.Xna.Framework;

using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.Utilities.Core;

using FreedomQuest.Common.Characters;

namespace FreedomQuest.Common.CameraDirecting
{
    class PlayerCameraTarget2 : ICameraTarget
    {
        #region Fields
        private Character character;
        private AxisAlignedBoundingBoxVolume boundingVolume = new AxisAlignedBoundingBoxVolume(new BoundingBox());
        #endregion
        //
        #region .ctor
        public PlayerCameraTarget2(Character character)
        {
            this.character = character;
        }
        #endregion
        //
        #region ICameraTarget Members
        public void Update(float elapsedTime)
        {
            Vector3 center = character.WorldTransformation.Translation;
            //
            //Get the 'center' of the actor.
            float yOffset = 0;
            // The focus point sits at half the character's height when crouching and at three
            // quarters otherwise. For example, a height of 2 gives 1 crouching and 1.5 standing.
            if (character.IsCrouching) { yOffset = character.CharacterProperties.PhysicalProperties.Height * 0.5f; }
            else { yOffset = character.CharacterProperties.PhysicalProperties.Height * 0.75f; }
            Vector3 yOffsetted = center + new Vector3(0, yOffset, 0);
            //
            float w = character.CharacterProperties.PhysicalProperties.Width / 2f;
            // Half the width is applied on all three axes. The box is therefore a cube of edge
            // Width centred on the raised point, not a box matching the character's height.
            BoundingBox boundingBox = new BoundingBox(yOffsetted - new Vector3(w), yOffsetted + new Vector3(w));
            this.boundingVolume.BoundingBox = boundingBox;
        }

        public IBoundingVolume BoundingVolume
        {
            get { return boundingVolume; }
        }
        #endregion
    }
}
