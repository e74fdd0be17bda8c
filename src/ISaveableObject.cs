/*
 * Generic contract to set and get a state object constrained to ISaveState.
 */
namespace HexagonGameProject.Data.Code
{
    public interface ISaveableObject<T> where T: ISaveState
    {
        void SetSaveState(T inState);
        T GetSaveState();
    }
}
