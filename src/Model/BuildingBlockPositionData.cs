/*
 * Describes a building's footprint on the block grid, relative to its origin block. The
 * constructor stores the core and surrounding offsets, computes how far the combined footprint
 * reaches in each direction, and compresses both the combined and the core list into per-column
 * vertical runs. Every run is shifted by a fixed offset so negative relative offsets become
 * non-negative indices.
 */
using Godot;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace HexagonGameProject.Data.Code.Model
{
    public class BuildingBlockPositionData
    {
        /// <summary>
        /// Added to every x and y offset, e.g. a relative x of -2 becomes column 10.
        /// </summary>
        public static readonly int ArrayBlockListOffset = 12;
        public static readonly int ArrayBlockListSize = 40;

        public int FromLeft { get; }
        public int FromRight { get; }
        public int FromTop { get; }
        public int FromBottom { get; }
        public Vector2[] BuildingBlockVectorArray { get; }
        public Vector2[] BuildingSurroundBlockVectorArray { get; }
        public BlockInformation[] SurroundBlockArray { get; }
        public BlockInformation[] CoreBlockArray { get; }

        public BuildingBlockPositionData(List<Vector2> inBuildingBlockList, List<Vector2> inBuildingSurroundList)
        {
            BuildingBlockVectorArray = inBuildingBlockList.ToArray();
            BuildingSurroundBlockVectorArray = inBuildingSurroundList.ToArray();

            // Union drops positions that appear in both lists, so a shared block is counted once.
            var tmpSumListe = inBuildingBlockList.Union(inBuildingSurroundList).ToList();

            // The minimum is negated, so offsets with x from -2 to 3 give FromLeft 2 and FromRight
            // 3. If both input lists are empty, Min throws.
            this.FromLeft = (int)tmpSumListe.Min(inItem => inItem.x) * -1;
            this.FromRight = (int)tmpSumListe.Max(inItem => inItem.x);
            this.FromTop = (int)tmpSumListe.Min(inItem => inItem.y) * -1;
            this.FromBottom = (int)tmpSumListe.Max(inItem => inItem.y);

            this.SurroundBlockArray = _createBlockInformation(tmpSumListe).ToArray();
            this.CoreBlockArray = _createBlockInformation(inBuildingBlockList).ToArray();
        }

        /// <summary>
        /// Groups positions by x in ascending order and turns each column into one run from its
        /// smallest to its largest y, so gaps inside a column are filled. Example: a column at x 1
        /// with y -1 and 2 gives X 13, YStart 11, YLength 4.
        /// </summary>
        private static List<BlockInformation> _createBlockInformation(List<Vector2> inPositionBlockList)
        {

            var tmpColumns = inPositionBlockList.GroupBy(inItem => inItem.x).OrderBy(inItem => inItem.Key).ToList();

            List<BlockInformation> tmpInformationList = new List<BlockInformation>();
            foreach (var tmpColumn in tmpColumns)
            {
                int tmpMinY = (int)tmpColumn.Min(inItem => inItem.y);
                int tmpMaxY = (int)tmpColumn.Max(inItem => inItem.y);
                int tmpHeight = tmpMaxY - tmpMinY + 1;

                BlockInformation tmpInformation = new BlockInformation((int)tmpColumn.Key + ArrayBlockListOffset, tmpMinY + ArrayBlockListOffset, tmpHeight);
                if (tmpInformation.YStart % 2 == 0)
                    tmpInformation = new BlockInformation(tmpInformation.X, tmpInformation.YStart, tmpInformation.YLength);

                tmpInformationList.Add(tmpInformation);
            }

            return tmpInformationList;
        }
    }

    /// <summary>
    /// One vertical run of blocks: column X, first row YStart, and YLength rows.
    /// </summary>
    [DebuggerDisplay("{X} von {YStart}, länge: {YLength}")]
    public struct BlockInformation
    {
        public int X;
        public int YStart;
        public int YLength;

        public BlockInformation(int inX, int inYStart, int inYLength)
        {
            this.X = inX;
            this.YStart = inYStart;
            this.YLength = inYLength;
        }
    }
}
