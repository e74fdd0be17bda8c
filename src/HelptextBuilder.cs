/*
 * Builds the localized hover text shown for a building type, and sets up the popover sprite whose
 * rich-text label displays such help text. BuildingHoverText creates a new Building from config to
 * list its materials; FillPopoverDialogWithTextLabel attaches a label to a caller-supplied sprite
 * and hands it back for filling.
 */
using Godot;
using HexagonGameProject.Data.Code.Helper;
using HexagonGameProject.Data.Code.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HexagonGameProject.Data.Code
{
    public static class HelptextBuilder
    {
        /// <summary>
        /// Returns six lines in this order: name, blank, material title, material list, blank,
        /// description.
        /// </summary>
        public static string[] BuildingHoverText(string inBuildingType, GameMapInformation inMap)
        {
            // Only the last path segment is used as the language key, e.g. "Buildings/Farm" gives
            // the keys "Farm" and "FarmDescription", while FromConfig still receives the full
            // path.
            var tmpBuildingType = inBuildingType.Split('/').Last();
            Building tmpBuilding = BuildingHelper.FromConfig(inBuildingType, inMap, NewBuildingState.New);

            return new string[6] {
                    Settings.Get().GetLanguageText(tmpBuildingType),

                    "",
                    Settings.Get().GetLanguageText("BuildingMaterialTitle"),
                    _getBuildMaterialList(tmpBuilding),

                    "",
                    Settings.Get().GetLanguageText(tmpBuildingType + "Description")
                };
                    
        }

        private static string _getBuildMaterialList(Building inBuilding)
        {
            var tmpItemDictionary = GameObjectHelper.GetDictionaryFromConfig(inBuilding.Name);
            List<Item> tmpBuildingMaterialList = BuildingHelper.LoadBuildingMaterialList(inBuilding, tmpItemDictionary);

            // Each material becomes "MaxCount * name", joined by newlines, e.g. items with
            // MaxCount 3 and 2 give "3 * <name1>\n2 * <name2>".
            return string.Join("\n", tmpBuildingMaterialList.Select(inItem => $"{inItem.MaxCount} * " + Settings.Get().GetLanguageText(inItem.Name)));
        }

        public static RichTextLabel FillPopoverDialogWithTextLabel(Vector2 inPixelOffset, Sprite inObjectInfoPanel)
        {
            inObjectInfoPanel.Texture = ResourceLoader.Load("res://Data/UI/InfoDialog.png") as Texture;
            inObjectInfoPanel.Position = inPixelOffset;
            // A high ZIndex keeps the popover drawn over ordinary scene content.
            inObjectInfoPanel.ZIndex = 2000;

            RichTextLabel tmpInfoLabel = new RichTextLabel();

            // Ignore lets clicks pass through the label to whatever lies under the popover.
            tmpInfoLabel.MouseFilter = Godot.Control.MouseFilterEnum.Ignore;

            tmpInfoLabel.RectScale = new Vector2(1.3f, 1.3f);
            // The position is a fraction of the texture size and is negative, because a Sprite
            // draws centered on its position by default.
            tmpInfoLabel.RectPosition = inObjectInfoPanel.Texture.GetSize() * new Vector2(-0.42f, -0.43f);
            // Dividing by the 1.3 scale makes the label cover 200x300 pixels on screen.
            tmpInfoLabel.SetSize(new Vector2(200, 300) / 1.3f);
            tmpInfoLabel.BbcodeEnabled = true;

            inObjectInfoPanel.AddChild(tmpInfoLabel);

            return tmpInfoLabel;
        }
    }
}
