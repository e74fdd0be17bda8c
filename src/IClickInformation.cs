/*
 * Lets an implementer expose a string list through a read-only property.
 */
using System.Collections.Generic;
using Godot;
using Godot.Collections;
using HexagonGameProject.Data.Code;

namespace HexagonGameProject.Data.Code
{
    public interface IClickInformation
    {
        List<string> ClickInformation { get; }
    }
}
