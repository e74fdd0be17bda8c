/*
 * Left build panel: assigning Map fills a grid with one button per building from the menu's list,
 * wired by Godot signals to pass the building name back. A short click toggles placement for that
 * building and registers a map action that marks build positions on a selection tile map. A long
 * click shows hover text, and Resize lays out the top bar and both grids.
 */
using Godot;
using HexagonGameProject.Data.Code;
using System;
using HexagonGameProject.Data.Code.Helper;
using HexagonGameProject.Data.Code.UI;

public class InGameLeftSelector : Control
{
    private GameMapInformation _map;
    internal GameMapInformation Map
    {
        get { return _map; } 
        set
        {
            _map = value;
            _fillControl();
        }
    }
    
    /// <summary>
    /// Depends on scene layout: child 1 holds the building grid first and a second grid next.
    /// </summary>
    private GridContainer _buildingGrid => GetChild(1).GetChild<GridContainer>(0);

    private void _fillControl()
    {
        foreach (Building lItem in Map.Menu.GetBuildingList())
        {
            MenuLongClickButton lNewButton = SceneLoaderHelper.LoadMenuButton(Map.ButtonTimer);
            lNewButton.Connect("ShortClick", this, "BuildingClicked", new Godot.Collections.Array{lItem.Name});
            lNewButton.Connect("LongClick", this, "BuildingHoverInformation", new Godot.Collections.Array{lItem.Name});
            lNewButton.SetIcon(lItem.BaseTexture);
            lNewButton.SetSize(new Vector2(125, 100));
            this._buildingGrid.AddChild(lNewButton);
        }
    }

    public void BuildingClicked(string inBuildingType)
    {
        // Both marker variants are removed so an earlier selection's marker action stops before a
        // new one starts.
        Map.RemoveMapAction<DisplayBuildingBuildPositions_Bitshift>();
        Map.RemoveMapAction<DisplayBuildingBuildPositions>();
        // Clicking the building already being placed hides the selector, toggling placement off.
        if (this.Map.BuildingToPlace == inBuildingType)
        {
            Map.InputHelper.HideBuildPositionSelector();
            return;
        }
        this.Map.InputHelper.ShowBuildingPreview = true;
        Map.Menu.BuildingClicked(inBuildingType);

        // Reads BuildingToPlace next, so Menu.BuildingClicked must have set it; the overlay is
        // raised to z 999 above the map.
        TileMap lSelectionMap = Map.BaseTileMap.GetChild<TileMap>(0);
        lSelectionMap.ZIndex = 999;
        Building lSelectedBuilding = BuildingHelper.FromConfig(Map.BuildingToPlace, Map, NewBuildingState.New);
        // With 35 x 30 tiles the last term is (11.67, 10), giving (13.67, 7) minus the building's
        // view offset.
        lSelectionMap.Position = new Vector2(2, -3) - Map.InputHelper.PlaceBuildingViewOffset(lSelectedBuilding) + new Vector2(Map.TileWidth, Map.TileHeight) / 3;
        // Maps 250 or more tiles wide use the bitshift marker variant.
        if (Map.Width < 250)
        {
            Map.AddMapAction(new DisplayBuildingBuildPositions(lSelectionMap, Map, lSelectedBuilding));
        }
        else
        {
            Map.AddMapAction(new DisplayBuildingBuildPositions_Bitshift(lSelectionMap, Map, lSelectedBuilding));
        }
    }

    public void BuildingHoverInformation(string inBuildingType)
    {
        Map.Menu.ShowObjectInfo(new Vector2(RectSize.x + 350, 220), this.GetParent(), HexagonGameProject.Data.Code.HelptextBuilder.BuildingHoverText(inBuildingType, Map));
    }

    public void Resize(Vector2 inNewSize)
    {
        // The top panel's height pushes the second panel down, and both grids get the remaining
        // height.
        float lTopBarOffsetY = GetChild<PanelContainer>(0).RectSize.y;
        Control lTopBar = GetChild<PanelContainer>(1);
        lTopBar.RectPosition = new Vector2(lTopBar.RectPosition.x, lTopBarOffsetY);

        this._buildingGrid.RectSize = new Vector2(inNewSize.x, inNewSize.y - lTopBarOffsetY);
        GetChild(1).GetChild<GridContainer>(1).RectSize = new Vector2(inNewSize.x, inNewSize.y - lTopBarOffsetY);
    }
}
