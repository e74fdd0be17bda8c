/*
 * Distinguishes host, AI and network nations, numbered 1 to 3.
 */
namespace HexagonGameProject.Data.Code
{
    public enum NationType
    {
        Host = 1,
        AI = 2,
        Network = 3
    }
}
