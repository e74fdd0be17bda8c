/*
 * Declares a settable Nation, and IName adds a settable Name to it.
 */
using Godot;
using Godot.Collections;

namespace HexagonGameProject.Data.Code
{
    public interface INation
    {
        Nation Nation { get; set; }
    }
    public interface IName: INation
    {
        string Name { get; set; }
    }
}
