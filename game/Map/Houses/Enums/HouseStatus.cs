/*
 * Map house states; 4 is unassigned, so BlockedByCleaning is 5 and Cleaning is implicitly 6.
 */
namespace Welvalin.Map.Houses.Enums
{
    public enum HouseStatus
    {
        Closed = 0,
        BlockedByInteractionObject,         // has consumable or damaged interacton building
        Current,                            // exactly current house
        Opened,
        BlockedByCleaning = 5,
        Cleaning,                           // house is cleaning now
    }
}
