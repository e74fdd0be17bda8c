/*
 * Runs a building's construction phase. On its first tick it saves the building's placements,
 * production and type, and swaps in construction inputs, one per material. Each time elapsed time
 * passes the limit earned by the items used so far, and an item has been added, one delivered item
 * is taken from its pile and the limit grows. Elapsed time grows by delta once per builder. When
 * all items are used and elapsed passes the building time, the saved values come back and the
 * follower takes over; until then, the texture is revealed in step with progress.
 */
using Godot;
using HexagonGameProject.Data.Code;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HexagonGameProject.Data.Code
{
  public class BeeingBuildState : BuildingAction
  {
    private                     float                                      _buildingTime;
    private                     float                                      _elapsedTime;
    internal                    List<Item>                                 BuildingMaterialList;
    private                     List<BuildingItemPosition>                 _buildingItemPositionList;
    private                     ProductionProcessList                      _production;
    private                     BuildingTypeEnum                           _buildingType;
    private                     BeeingBuildStateEnum                       _beeingBuildStateEnum;
    private                     float                                      _maxBuildingProgress;
    internal                    List<Item>                                 UsedItemList = new List<Item>();
    private                     List<INpcSlime>                            _builderList = new List<INpcSlime>();
    public                      int                                        MaxBuilderCount = 3;
    private                     int                                        _totalItemCount;
    internal                    Dictionary<string, int>                    MissingItems;
    private                     bool                                       _itemAdded;
    public                      int                                        BuilderRequestCount;
    private                     float                                      _nothinghappenedSince;

    /// <summary>
    /// Shared by all instances and keyed by building name only, with one image per fortieth of
    /// progress, so each stage is drawn once.
    /// </summary>
    private static Dictionary<string, Dictionary<int, ImageTexture>> _textureDictionary = new Dictionary<string, Dictionary<int, ImageTexture>>();

    public int UsedBuildingMaterial => UsedItemList.Count;
    /// <summary>
    /// Compares against the sum of MaxCount over all materials; with no materials this is true from
    /// the start.
    /// </summary>
    public bool MaterialComplete => UsedItemList.Count >= _totalItemCount;

    public BeeingBuildState(Building inBuilding, List<Item> inBuildingMaterial, float inBuildingTime = 1.5f) : base(inBuilding)
    {
      _buildingTime = inBuildingTime;
      _buildingTime *= Settings.Get().WaitMultiplier;
      BuildingMaterialList = inBuildingMaterial;
      _totalItemCount = BuildingMaterialList.Sum(inItem => inItem.MaxCount ?? 0);
      // ToDictionary throws on duplicate names, so each material may appear only once; a null
      // MaxCount counts as 0.
      MissingItems = BuildingMaterialList.ToDictionary(inItem => inItem.Name, inItem => inItem.MaxCount ?? 0);
      // The callback only sets a flag that the next Process acts on; it is removed again when the
      // build ends.
      building.ItemAddedToBuildingAction = (inItem) =>
      {
        building.Nation.Events.Call_BuildingHasBuildMaterial(building);
        _itemAdded = true;
      };
    }

    /// <summary>
    /// True while earned progress is still ahead of elapsed time, or while an added item waits to
    /// be used.
    /// </summary>
    public bool HasMaterial(){ return _maxBuildingProgress > _elapsedTime || _itemAdded; }

    public override GameAction Process(float inDelta)
    {
      _nothinghappenedSince                              += inDelta;

      if (_beeingBuildStateEnum == BeeingBuildStateEnum.Open)
        _initialiseBuildingState();

      // The flag stays set after an item is used, so another item is tried each time elapsed
      // passes the new limit. Only a tick with nothing available clears it, and that tick returns
      // without advancing time.
      if (_maxBuildingProgress < _elapsedTime && _itemAdded)
      {
        var tmpBuildingMaterial = _getFirstBuildingMaterial();

        if (tmpBuildingMaterial == null)
        {
          _itemAdded                                       = false;
          return this;
        }

        _nothinghappenedSince                              = 0;

        _updateItemInformationForBuilding(tmpBuildingMaterial);
      }

      // Time advances once per builder, so with no builders it never moves. The +0.1 lets elapsed
      // pass the limit; without it a single builder would stop exactly on it, and the strict check
      // above would never take the next item. The cap holds for all builders together, so elapsed
      // never runs more than 0.1 past the limit. Example: limit 1.0, elapsed 0.95, delta 0.5 gives
      // a step of 0.15.
      _elapsedTime                                       += Math.Min(inDelta * _builderList.Count, _maxBuildingProgress-_elapsedTime+0.1f);

      // Time alone never completes a build that still lacks items. Example: a building time of 1.5
      // and 3 items give a final limit of 3 × 0.501 = 1.503; elapsed can reach 1.603, past 1.5.
      if (_buildingTime < _elapsedTime  && UsedItemList.Count == _totalItemCount)
      {
        _setBuildingStateAfterBuild();
        return base.Process(inDelta);
      }

      if (building.BuildingNode != null)
        _updateBuildingVisibleState();

      return this;
    }

    private ProductionProcess _getFirstBuildingMaterial()
    {
      // The lambda ignores the placement, so this yields building.AvailableProduct() when at least
      // one input placement exists, and null otherwise. FirstOrDefault stops at the first non-null
      // result.
      return building.ItemPlacementList
                     .Where(inItem => inItem.Access == InOutEnum.Input)
                     .Select(inItem => building.AvailableProduct())
                     .Where(inItem => inItem != null)
                     .FirstOrDefault();
    }

    private bool _canHaveMoreBuilders()
    {
      int tmpItemCount = building.GetInputItems()
                          .Select(inItem => building.Map.GetCell(building.GetItemPositionCellVector(inItem)))
                          .Sum(inItem => inItem.ItemStack.Count);

      int tmpActualRequiredItems = Math.Min(MaxBuilderCount, tmpItemCount);
      return BuilderRequestCount < tmpActualRequiredItems;
    }

    /// <summary>
    /// Rejects a slime that is already building, and any slime once MaxBuilderCount builders are
    /// in; only listed builders advance the time.
    /// </summary>
    public bool AddBuilder(INpcSlime inSlime)
    {
      if (_builderList.Contains(inSlime))
        return false; // Slime bereits im Bau

      if (_builderList.Count >= MaxBuilderCount)
        return false;

      _builderList.Add(inSlime);
      return true;
    }

    public bool RemoveBuilder(INpcSlime inSlime)
    {
      return _builderList.Remove(inSlime);
    }

    public bool IsBeeingBuild => (_builderList.Count > 0);

    /// <summary>
    /// Aborts the followers, waits 1.5, then hands over to TearDownBuildingAction, which returns to
    /// this state if the building is no longer marked for deletion.
    /// </summary>
    public override GameAction Abort()
    {
      return Abort( new WaitAction(1.5f).Then(new TearDownBuildingAction(building, this)) );
    }

    private void _setBuildingStateAfterBuild()
    {
      if (building.BuildingNode != null)
      {
        building.BuildingNode.SetBackgroundImage(building.BaseTexture);

        // Example: flag offset (10, 40) on a 64×64 texture gives (10+3-32, 40-22-32) = (-19, -14),
        // relative to the texture centre.
        Vector2 relativeFlagPosition = new Vector2( building.FlagOffsetX, building.FlagOffsetY )
                                    - new Vector2( -3, 22 )
                                    - building.BuildingNode.GetTextureSize() / 2;

        building.BuildingNode.SetFlagPolePosition(relativeFlagPosition);

        if (_buildingType == BuildingTypeEnum.Education
          || _buildingType == BuildingTypeEnum.Consume
          || _buildingType == BuildingTypeEnum.Residence)
          building.BuildingNode.SetFlagRaisedPosition(1);
      }

      // Restores what _initialiseBuildingState saved, so it must run after that; removing the
      // callback stops later deliveries from setting the flag.
      building.ItemPlacementList                         = _buildingItemPositionList;
      building.Production                                = _production;
      building.Type                                      = _buildingType;
      _beeingBuildStateEnum                              = BeeingBuildStateEnum.Ended;
      building.ItemAddedToBuildingAction                 = null;

      building.Nation.Events.BuildingBuild(building);
    }

    public String Progress
    {
      get
      {
        var tmpLines = new List<string>()
        {
          $"Angeliefert: {UsedItemList.Count} von {_totalItemCount}",
          $"Noch offen: ",
        };

        foreach (var tmpNotFullFilledNeeds in MissingItems.Select(inItem => $"{Settings.Get().GetLanguageText(inItem.Key, building.Map.AssetLibrary)}: {inItem.Value}" ))
          tmpLines.Add(tmpNotFullFilledNeeds);

        return string.Join("\n", tmpLines);
      }
    }

    private void _updateItemInformationForBuilding(ProductionProcess inBuildingMaterial)
    {
      // Picks the placement whose type matches the first required resource; First throws when none
      // matches.
      var tmpItemPosition                                = building.ItemPlacementList.First(inItem => inItem.ItemType == inBuildingMaterial.RequiredResources()[0].Item1);
      var tmpCell                                        = _getCell(tmpItemPosition);
      tmpCell.ItemStack.MaxCount--;

      // A name that is not among the materials only zeroes the placement's demand; nothing is
      // recorded as used, and the limit does not grow.
      if (MissingItems.ContainsKey(tmpCell.ItemStack.Name))
      {
        MissingItems[tmpCell.ItemStack.Name]--;
      }
      else
      {
        // Der Fehlt nix mehr
        tmpItemPosition.MaxRequiredItemCount             = 0;
        return;
      }

      tmpItemPosition.MaxRequiredItemCount               = MissingItems[tmpCell.ItemStack.Name];
      UsedItemList.Add(tmpCell.ItemStack.Clone());

      building.AddItemUsedToBuild(tmpCell.ItemStack.Clone());
      GameEventHandler.Get().ItemUsed(tmpCell.ItemStack);
      tmpCell.TakeItemFromStack();
      // Each used item earns buildingTime/total plus 0.001: with time 1.5 and 3 items, two used
      // items give a limit of 1.002.
      _maxBuildingProgress                               = ( (_buildingTime / _totalItemCount) + 0.001f ) * UsedItemList.Count;
    }

    private GameTileInformation _getCell(BuildingItemPosition inItemPosition)
    {
      var tmpItemLocalPosition                           = building.GetItemPositionCellVector(inItemPosition);
      return building.Map.GetCell((int)tmpItemLocalPosition.x, (int)tmpItemLocalPosition.y);
    }

    private void _updateBuildingVisibleState()
    {
      // Elapsed can pass the building time, so the fraction can exceed 1; _createImage then blanks
      // nothing.
      var tmpPercentDone                                 = _elapsedTime / _buildingTime;
      var tmpImage                                       = _getTextureForBuildingState(building, tmpPercentDone);
      building.BuildingNode.SetBackgroundImage(tmpImage);
    }

    private static ImageTexture _getTextureForBuildingState(Building inBuilding, float inPercent)
    {
      if (!_textureDictionary.TryGetValue(inBuilding.Name, out var tmpInformationDictionary))
      {
        tmpInformationDictionary                         = new Dictionary<int, ImageTexture>();
        _textureDictionary.Add(inBuilding.Name, tmpInformationDictionary);
      }

      // The key is progress in fortieths, rounded down: 0.37 gives 14. The image is drawn with the
      // fraction of the first call that hits that key.
      var tmpImageTypeModifier                           = (int)(inPercent * 40);
      if (!tmpInformationDictionary.TryGetValue(tmpImageTypeModifier, out var tmpImage))
      {
        tmpImage                                         = _createImage(inBuilding, inPercent);
        tmpInformationDictionary.Add(tmpImageTypeModifier, tmpImage);
      }

      return tmpImage;
    }

    private static ImageTexture _createImage(Building inBuilding, float inPercent)
    {
      var tmpImageOriginal                               = inBuilding.BaseTexture.GetData();
      tmpImageOriginal.Lock();
      int tmpPixelMaximum                                = inBuilding.BaseTexture.GetWidth() * inBuilding.BaseTexture.GetHeight();
      // Whole rows are blanked from the top, each one right to left, and the count is checked only
      // at the start of a row, so a partial row rounds up. Example: a 10×10 texture at 0.25 blanks
      // 75 pixels, clearing rows 0 to 7.
      int tmpPixelBlanking                               = tmpPixelMaximum - (int)(tmpPixelMaximum * inPercent);
      Color tmpColorBlanking                             = new Color(0, 0, 0, 0);

      for (int tmpTotalHeightRun = inBuilding.BaseTexture.GetHeight(), tmpHeightRun = 0; tmpHeightRun < tmpTotalHeightRun; tmpHeightRun++ )
      {
        if (tmpPixelBlanking <= 0)
        break;

        for (int tmpWidthRun = inBuilding.BaseTexture.GetWidth() - 1; tmpWidthRun >= 0; tmpWidthRun--)
        {
          tmpPixelBlanking--;
          tmpImageOriginal.SetPixel(tmpWidthRun, tmpHeightRun, tmpColorBlanking);
        }
      }
      tmpImageOriginal.Unlock();
      var tmpTexture                                     = new ImageTexture();
      tmpTexture.CreateFromImage(tmpImageOriginal);
      return tmpTexture;
    }

    private void _initialiseBuildingState()
    {
      _beeingBuildStateEnum                              = BeeingBuildStateEnum.Running;
      _buildingItemPositionList                          = building.ItemPlacementList;
      // Each material takes the next spot in material order; ToList forces the lazy Select, so the
      // enumerator advances once per material.
      var tmpData = BuildingHelper.CalculatePossibleItemPositions(building).GetEnumerator();
      building.ItemPlacementList                         = BuildingMaterialList.Select(inItem =>
      {
        tmpData.MoveNext();

        var tmpSpot = building.GetAbsolutePositionToBuilding(tmpData.Current);

        return new BuildingItemPosition
        {
          ItemType                                       = inItem.Name,
          Access                                         = InOutEnum.Input,
          OffsetX                                        = (short)tmpSpot.x,
          OffsetY                                        = (short)tmpSpot.y,
          MaxRequiredItemCount                           = inItem.MaxCount
        };
      }).ToList();
      _production                                        = building.Production;
      // The construction production is the material names joined with semicolons.
      building.Production                                = new ProductionProcessList(String.Join(";", BuildingMaterialList.Select(inItem => inItem.Name)));
      _buildingType                                      = building.Type;
      building.Type                                      = BuildingTypeEnum.BeeingBuild;
      building.FindNearPorterToTransportMaterialToBuilding();
    }

    /// <summary>
    /// Open until the first Process, Running during construction, Ended once the saved values are
    /// restored.
    /// </summary>
    private enum BeeingBuildStateEnum
    {
      Open,
      Running,
      Ended
    }
  }
}
