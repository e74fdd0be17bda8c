namespace HexagonGameProject.Data.Code
{
    /// <summary>
    /// Helper interface for the Escape class. Should be implemented on lists of object that may be escapeable.
    /// See <see cref="Escape"/>
    /// </summary>
    public interface IEscapeableObject
    {
        /// <summary>
        /// Returns an IEscapeableObject rather than a specific type, so each implementer decides
        /// what comes back.
        /// </summary>
        IEscapeableObject Escape();
    }
}
