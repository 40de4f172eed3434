using FreedomQuest.Common.Physics;

namespace FreedomQuest.Episode101
{
    /// <summary>
    /// Maps an ordered pair of material names to the cue played when they collide. Every entry is
    /// registered with ContactType.Ignore.
    /// </summary>
    class CueNameGraph: CollisionMaterialGraph<string>
    {
        public CueNameGraph()
            :base()
        {
            // Entry for the empty material pair with an empty cue name.
            RegisterObject("", "", "", ContactType.Ignore);

            // Feet against feet or body use the rubber cue. Footsteps on hard surfaces use one
            // "FootSteps" cue, and soil has its own.
            RegisterObject("Collisions - Rubber", "Feet", "Feet", ContactType.Ignore);
            RegisterObject("Collisions - Rubber", "Feet", "Body", ContactType.Ignore);
            RegisterObject("FootSteps", "Feet", "Metal", ContactType.Ignore);
            RegisterObject("FootSteps", "Feet", "Wood", ContactType.Ignore);
            RegisterObject("FootSteps", "Feet", "Stone", ContactType.Ignore);
            RegisterObject("FootSteps", "Feet", "Glass", ContactType.Ignore);
            RegisterObject("Collisions - Soil", "Feet", "Soil", ContactType.Ignore);


            // Each material is listed only against itself and materials registered after it, so
            // the pair (Wood, Metal) appears only as (Metal, Wood).
            RegisterObject("Collisions - Metal", "Metal", "Metal", ContactType.Ignore);
            RegisterObject("Collisions - Metal", "Metal", "Wood", ContactType.Ignore);
            RegisterObject("Collisions - Metal", "Metal", "Stone", ContactType.Ignore);
            RegisterObject("Collisions - Glass", "Metal", "Glass", ContactType.Ignore);
            RegisterObject("Collisions - Soil", "Metal", "Soil", ContactType.Ignore);


            RegisterObject("Collisions - Wood", "Wood", "Wood", ContactType.Ignore);
            RegisterObject("Collisions - Wood", "Wood", "Stone", ContactType.Ignore);
            RegisterObject("Collisions - Glass", "Wood", "Glass", ContactType.Ignore);
            RegisterObject("Collisions - Soil", "Wood", "Soil", ContactType.Ignore);


            RegisterObject("Collisions - 1", "Stone", "Stone", ContactType.Ignore);
            RegisterObject("Collisions - Glass", "Stone", "Glass", ContactType.Ignore);
            RegisterObject("Collisions - Soil", "Stone", "Soil", ContactType.Ignore);

            
            RegisterObject("Collisions - Glass", "Glass", "Glass", ContactType.Ignore);
            RegisterObject("Collisions - Soil", "Glass", "Soil", ContactType.Ignore);

            
            RegisterObject("Collisions - Soil", "Soil", "Soil", ContactType.Ignore);
        }
    }
}
