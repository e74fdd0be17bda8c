/*
 * Builds nodes from fixed scene paths and sets each one up before returning it.
 * LoadBuildingControl also attaches the control to a parent and places it on the map. It converts
 * the building's tile to pixels, shifts the control back by the building's offset, and takes its
 * draw order from the vertical pixel position through CalculateZIndex.
 */
using Godot;
using HexagonGameProject.Data.Code;
using HexagonGameProject.Data.Code.UI;
using InfoDialog = HexagonGameProject.Data.Code.UI.InfoDialog;

namespace HexagonGameProject.Data.Code.Helper
{
    public static class SceneLoaderHelper
    {
        public static MenuLongClickButton LoadMenuButton(ITimerSupport inTimerSupport)
        {
            MenuLongClickButton menuButton =
                ResourceLoader.Load<PackedScene>("res://Menu/MenuLongClickButton.tscn").Instance() as
                    MenuLongClickButton;
            menuButton.SetTimerSupport(inTimerSupport);
            return menuButton;
        }

        // Create a list
        public static MenuButtonList LoadMenuButtonList()
        {
            return ResourceLoader.Load<PackedScene>("res://Menu/MenuButtonList.tscn").Instance() as MenuButtonList;
        }

        // Create a InfoDialog
        public static InfoDialog LoadInfoDialog(string inText = null)
        {
            InfoDialog messageDialogInstance =
                ResourceLoader.Load<PackedScene>("res://Menu/InfoDialog.tscn").Instance() as InfoDialog;
            messageDialogInstance.SetText(inText);
            return messageDialogInstance;
        }

        // Create a BuildingControl
        public static BuildingControl LoadBuildingControl(Building inBuildingInfo, Node inParentNode)
        {
            // With no parent, nothing is loaded and null is returned, so callers must check the
            // result.
            if (inParentNode == null)
            {
                return null;
            }

            var buildingControl =
                ResourceLoader.Load<PackedScene>("res://Menu/BuildingControl.tscn").Instance() as
                    BuildingControl;
            inParentNode.AddChild(buildingControl);
            buildingControl.SetBackgroundImage(inBuildingInfo.BaseTexture);
            buildingControl.SetFlagColor(inBuildingInfo.Nation.NpcModulateColor);
            buildingControl.SetBackgroundImageScale(new Vector2(inBuildingInfo.Scale, inBuildingInfo.Scale));
            var pixelInstancePosition = inBuildingInfo.Map.TileToPixel(inBuildingInfo.Position);
            buildingControl.Position = pixelInstancePosition -
                                       new Vector2(inBuildingInfo.OffsetX,
                                           inBuildingInfo.OffsetY);
            // The layer comes from the tile's pixel point before the offset is subtracted, so
            // buildings with different offsets on one tile still share a layer.
            buildingControl.ZIndex = CalculateZIndex(pixelInstancePosition.x, pixelInstancePosition.y);
            // This relative point is the building's offset itself: pixel minus (pixel minus
            // offset) leaves (OffsetX, OffsetY).
            buildingControl.SetFlagPolePosition(pixelInstancePosition - buildingControl.Position);
            return buildingControl;
        }

        // Calculate the Z index for correct layering on mapping
        public static int CalculateZIndex(float inX, float inY)
        {
            // Only y counts, and it is truncated to int before an integer division. So y = 45.7
            // gives 45 / 20 = 2, and every point in one 20-pixel band shares a layer.
            return (int) inY / 20;
        }
    }
}
