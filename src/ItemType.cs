/*
 * Classifies entries as item, tool or weapon, numbered 1 to 3.
 */
namespace HexagonGameProject.Data.Code
{
    public enum ItemType
    {
        Item = 1,
        Tool = 2,
        Weapon = 3,
    }
}
