namespace HexagonGameProject.Data.Code
{
    /// <summary>
    /// Base of every save state class, so saveable objects can name their state type.
    /// </summary>
    public interface ISaveState
    {
    }
}
