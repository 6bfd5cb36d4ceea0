/*
 * Map-side keys for level bricks, house animations and house level prefabs.
 */
namespace Welvalin.Map.Houses.Enums
{
    public enum EpisodeLevelBrickType
    {
        Simple1 = 0, // ref to BrickName
        Simple2 = 1,  
        Simple4 = 2,  
        Simple5 = 3,  
        King    = 4,    // ref to BrickColorName
        /// <summary>
        /// Only Simple1 to Simple5 share codes with BrickName; Shield is 5 here but 6 there, so
        /// convert between the two by name, not by cast.
        /// </summary>
        Shield  = 5
    }

    public enum HouseAnimationType
    {
        Upgrade = 0
    }

    public enum HouseLevelPrefabType
    {
        CleaningUp = 1, // abandoned level
        Level1 = 2, // could be finished
        Level2 = 3, // could be finished
        Level3 = 4, // end of episode
    }
}
