using Godot;

namespace HexagonGameProject.Data.Code
{
}
