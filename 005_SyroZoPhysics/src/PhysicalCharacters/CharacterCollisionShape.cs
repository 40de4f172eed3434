/*
 * Models a character as a vertical column of equal spheres that cannot rotate, stacked above an
 * empty band of rayLength at the bottom. The reported Id is Character or CompoundShape depending
 * on ActLikeCompoundShape.
 */
using System;
using SyroZo.Physics.CollisionShapes;
using Microsoft.Xna.Framework;

namespace SyroZo.Physics.PhysicalCharacters
{
    public class CharacterCollisionShape : CompoundCollisionShape
    {
        #region Private fields

        private bool actLikeCompoundShape;

        private float characterWidth;
        private float characterHeight;
        private float rayLength;

        #endregion

        public CharacterCollisionShape(float characterWidth, float characterHeight, float rayLength)
        {
            CanRotate = false;
            this.characterWidth = characterWidth;
            this.characterHeight = characterHeight;
            this.rayLength = rayLength;
            AddSpheres(characterWidth, characterHeight, rayLength);
        }

        private void AddSpheres(float characterWidth, float characterHeight, float rayLength)
        {
            float radius = characterWidth / 2f;
            // If the band above rayLength is shorter than one sphere, only the local height is
            // raised to 2r + rayLength so that one sphere still fits; the CharacterHeight field
            // keeps the value passed in.
            if ((characterHeight - rayLength) / 2f < radius)
                characterHeight = radius * 2f + rayLength;
            // The spheres are spread evenly from y = rayLength + r up to y = height - r. For
            // example, width 1, height 3 and ray 0.5 give r = 0.5, ceil(2.5 / 1) = 3 spheres, a
            // step of (2.5 - 1) / 2 = 0.75, and centres at 1, 1.75 and 2.5.
            int numOfSpheres = (int)Math.Ceiling(
                (characterHeight - rayLength) / (2f * radius));

            for (int i = 0; i < numOfSpheres; i++)
            {
                SphereCollisionShape scs = new SphereCollisionShape(radius, true);
                float yPosition = rayLength + radius;
                if (numOfSpheres > 1)
                    yPosition += i * (((characterHeight - rayLength) - 2 * radius) / (numOfSpheres - 1));

                AddChildShape(scs, Matrix.CreateTranslation(0, yPosition, 0));
            }
        }

        public bool ActLikeCompoundShape
        {
            get { return actLikeCompoundShape; }
            set { actLikeCompoundShape = value; }
        }

        public float CharacterWidth
        {
            get { return characterWidth; }
        }

        public float CharacterHeight
        {
            get { return characterHeight; }
        }

        public float RayLength
        {
            get { return rayLength; }
        }

        public override CollisionShapeId Id
        {
            get
            {
                if (actLikeCompoundShape)
                    return CollisionShapeId.CompoundShape;
                else
                    return CollisionShapeId.Character;
            }
        }
    }
}
