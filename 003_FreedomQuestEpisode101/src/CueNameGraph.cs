/*
 * Fills a table of collision sounds. Each constructor call pairs a cue name with two material
 * names under ContactType.Hit, and the base CollisionMaterialGraph holds the entries. The class
 * adds no lookup code of its own, so the whole table exists as soon as an instance is built.
 */
using FreedomQuest.Common.Physics;

namespace FreedomQuest.Episode101
{
    /// <summary>
    /// Maps an ordered pair of material names to the cue played when they collide. Every entry is
    /// registered with ContactType.Hit.
    /// </summary>
    class CueNameGraph: CollisionMaterialGraph<string>
    {
        public CueNameGraph()
            :base()
        {
            RegisterObject("", "", "", ContactType.Hit);

            // Each material is listed with itself and with the materials in the groups below it
            // (Feet, Metal, Wood, Stone, Glass, Soil), so each unordered pair appears in one order
            // only. Body appears only paired with Feet.
            RegisterObject("Collisions - Rubber", "Feet", "Feet", ContactType.Hit);
            RegisterObject("Collisions - Rubber", "Feet", "Body", ContactType.Hit);
            // Feet on Metal, Wood, Stone or Glass all share one footstep cue, while Feet on Soil
            // uses the soil cue.
            RegisterObject("FootSteps", "Feet", "Metal", ContactType.Hit);
            RegisterObject("FootSteps", "Feet", "Wood", ContactType.Hit);
            RegisterObject("FootSteps", "Feet", "Stone", ContactType.Hit);
            RegisterObject("FootSteps", "Feet", "Glass", ContactType.Hit);
            RegisterObject("Collisions - Soil", "Feet", "Soil", ContactType.Hit);


            RegisterObject("Collisions - Metal", "Metal", "Metal", ContactType.Hit);
            RegisterObject("Collisions - Metal", "Metal", "Wood", ContactType.Hit);
            RegisterObject("Collisions - Metal", "Metal", "Stone", ContactType.Hit);
            // Outside the Feet rows, a pair with Glass gets the glass cue and a pair with Soil
            // gets the soil cue; Glass with Soil takes the soil cue.
            RegisterObject("Collisions - Glass", "Metal", "Glass", ContactType.Hit);
            RegisterObject("Collisions - Soil", "Metal", "Soil", ContactType.Hit);


            RegisterObject("Collisions - Wood", "Wood", "Wood", ContactType.Hit);
            RegisterObject("Collisions - Wood", "Wood", "Stone", ContactType.Hit);
            RegisterObject("Collisions - Glass", "Wood", "Glass", ContactType.Hit);
            RegisterObject("Collisions - Soil", "Wood", "Soil", ContactType.Hit);


            RegisterObject("Collisions - 1", "Stone", "Stone", ContactType.Hit);
            RegisterObject("Collisions - Glass", "Stone", "Glass", ContactType.Hit);
            RegisterObject("Collisions - Soil", "Stone", "Soil", ContactType.Hit);

            
            RegisterObject("Collisions - Glass", "Glass", "Glass", ContactType.Hit);
            RegisterObject("Collisions - Soil", "Glass", "Soil", ContactType.Hit);

            
            RegisterObject("Collisions - Soil", "Soil", "Soil", ContactType.Hit);
        }
    }
}
