/*
 * Two states, New and Build, numbered 1 and 2.
 */
namespace HexagonGameProject.Data.Code
{
    public enum NewBuildingState
    {
        New = 1,
        Build = 2
    }
}
