using System;

namespace HexagonGameProject.Data.Code.Model
{
    /// <summary>
    /// Marks what datasource the tutorial use to give feedback and/or move tutorial to the next step
    /// </summary>
    [Flags]
    public enum TutorialDataSource
    {
        /// <summary>
        /// Values are powers of two, but Initialize's switch only matches single values.
        /// </summary>
        NewTutorialStarted = 1, BuildingBuild = 2
    }
}
