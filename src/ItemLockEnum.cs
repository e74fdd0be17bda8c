/*
 * Lists two pile operations, adding and removing an item, numbered 1 and 2.
 */
namespace HexagonGameProject.Data.Code
{
    public enum ItemLockEnum
    {
        AddItemToPile = 1,
        RemoveItemFromPile = 2,
    }
}
