/*
 * Names building categories with fixed integer values, numbered 1 to 9.
 */
namespace HexagonGameProject.Data.Code
{
    public enum BuildingTypeEnum
    {
        SearchOnMap = 1,
        Produce = 2,
        Mine = 3,
        Consume = 4,
        Plant = 5,
        Residence = 6,
        BeeingBuild = 7,
        SearchAndPlant = 8,
        Education = 9,
    }
}
