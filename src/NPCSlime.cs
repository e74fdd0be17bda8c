/*
 * A villager NPC driven by a chain of game actions. Each Process passes the frame time to the
 * current action and keeps the action it returns; when none is left, a default is picked from the
 * NPC's type and building. New work is accepted only while the current action is idle. The NPC
 * carries at most one item, and its offset lives on the display sprite when one exists.
 * GetSaveState and SetSaveState round-trip id, type, health, position, building link, worker icon
 * and held item.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Godot;
using HexagonGameProject;
using HexagonGameProject.Data.Code;
using HexagonGameProject.Data.Code.Helper;


[DebuggerDisplay("{_currentAction}")]
public class NPCSlime : INpcSlime
{
    public int NpcId;
    private GameMapInformation _map;
    public Sprite DisplaySprite;
    /// <summary>
    /// Offset store used only while no display sprite exists.
    /// </summary>
    private Vector2 _offset;
    private GameAction _currentAction = null;
    private Item _currentItem = null;
    public NpcTypeEnum Type = NpcTypeEnum.Porter;
    private Sprite _workerTypeIcon;
    public string WorkerItemString;
    private Vector2 _workerTypeIconOffset;

    public int Health { get; set; } = 1;

    public NPCSlime(GameMapInformation inMap, Vector2 inCurrentPos, NpcTypeEnum inType = NpcTypeEnum.Porter)
    {
        _map = inMap;
        this.CurrentPosition = inCurrentPos;
        this.Type = inType;
    }

    public NPCSlime() { }

    public Nation Nation { get; set; }
    public Building AssociatedBuilding { get; set; }
    public GameObject GameObject { get; set; }
    public NPCTextureMap TextureMap { get; set; }
    public Vector2 CurrentPosition { get; set; }

    public Vector2 Offset
    {
        // With a sprite, its Position is the offset; a value kept in _offset earlier is not copied
        // onto a sprite assigned later.
        get
        {
            if (DisplaySprite == null)
            {
                return _offset;
            }
            return DisplaySprite.Position;
        }
        set
        {
            if (DisplaySprite == null)
            {
                _offset = value;
                return;
            }
            DisplaySprite.Position = value;
        }
    }

    public void SetWorkerTypeIcon(Sprite inSprite, Vector2 inOffset, string inWorkerItem)
    {
        // Offset and worker item are stored even without a sprite; the icon is drawn 16 pixels
        // below the given offset and is not added to any node here.
        _workerTypeIconOffset = inOffset;
        this.WorkerItemString = inWorkerItem;
        if (inSprite != null)
        {
            this._workerTypeIcon = inSprite;
            this._workerTypeIcon.Offset = _workerTypeIconOffset + new Vector2(0, 16);
        }
    }

    public bool SetNewAction(GameAction inNewAction)
    {
        // An idle porter that accepts work becomes a Worker if it has a building, otherwise it
        // stays a Porter.
        if (IsIdlePorter())
        {
            // Aborting the idle action may return a follow-up, and the new action is then chained
            // after it instead of replacing it.
            _currentAction = _currentAction.Abort();
            if (_currentAction == null)
            {
                _currentAction = inNewAction;
            }
            else
            {
                _currentAction.Then(inNewAction);
            }
            Type = NpcTypeEnum.Porter;
            if (AssociatedBuilding != null)
            {
                Type = NpcTypeEnum.Worker;
            }

            return true;
        }

        // Other idle NPCs take the action without changing type; a busy NPC returns false and
        // keeps its work.
        if (IsIdle)
        {
            _currentAction = _currentAction.Abort();
            if (_currentAction == null)
            {
                _currentAction = inNewAction;
            }
            else
            {
                _currentAction.Then(inNewAction);
            }
            return true;
        }
        return false;
    }

    public void AbortCurrentAction()
    {
        _currentAction = _currentAction?.Abort();
    }

    public void AddToNode(Node inNode)
    {
        if (DisplaySprite != null && inNode != null)
        {
            inNode.AddChild(DisplaySprite);
        }
    }

    public virtual void Process(float inDelta)
    {
        // Defaults: soldiers fetch a sword first, and builders idle half a second before building.
        // NPCs without a usable building wait for one when a worker item is set, or else become
        // porters. Otherwise the building's type picks the work.
        if (_currentAction == null)
        {
            if (Type == NpcTypeEnum.Soldier)
            {
                _currentAction = new NPCPickUpToolAction(_map, this, ItemHelper.GetItem("Sword", Nation)).Then(new NPCSoldierAction(_map, this));
            }
            else if (Type == NpcTypeEnum.Builder)
            {
                _currentAction = new IdleAction(0.5f).Then(new NPCBuilderAction(_map, this));
            }
            else if (AssociatedBuilding == null || AssociatedBuilding.IsMarkedToDelete)
            {
                if (AssociatedBuilding == null && !string.IsNullOrEmpty(this.WorkerItemString))
                {
                    _currentAction = new NPCWaitForNewBuildingAction(this);
                }
                else if (Type == NpcTypeEnum.Builder)
                {
                    SetAsBuilder();
                }
                else
                {
                    _currentAction = new NPCPorterAction(_map, this);
                }
            }
            else if (AssociatedBuilding.Type == BuildingTypeEnum.SearchOnMap)
            {
                _currentAction = new NPCSearchOnMapAction(this, _map, AssociatedBuilding);
            }
            else if (AssociatedBuilding.Type == BuildingTypeEnum.Mine)
            {
                _currentAction = new NPCMineAction(this, _map, AssociatedBuilding, null);
            }
            else if (AssociatedBuilding.Type == BuildingTypeEnum.Produce)
            {
                _currentAction = new NPCWorkAction(this, _map, AssociatedBuilding);
            }
            else if (AssociatedBuilding.Type == BuildingTypeEnum.Plant)
            {
                _currentAction = new NPCPlantAction(this, _map, AssociatedBuilding, true);
            }
            else if (AssociatedBuilding.Type == BuildingTypeEnum.SearchAndPlant)
            {
                _currentAction = new NPCSearchAndPlantAction(this, _map);
            }
            else
            {
                // Unknown building types leave the NPC without an action and skip processing this
                // frame.
                return;
            }
        }

        // A null result ends the chain, so a default is chosen on the next call.
        _currentAction = _currentAction.Process(inDelta);
    }

    private void SetAsBuilder()
    {
        // Goes through SetNewAction, so it takes effect only while the NPC is idle.
        this.SetNewAction(new NPCPickUpToolAction(_map, this, ItemHelper.GetItem("Mallet", Nation)).Then(new NPCBuilderAction(_map, this)));
    }

    public bool IsIdlePorter()
    {
        return Type == NpcTypeEnum.Porter && (_currentAction is IdleAction);
    }

    public string CurrentWorkTask()
    {
        return _currentAction?.ToString();
    }

    public bool IsIdle => _currentAction is IdleAction;

    public void SetVisibleState(bool inVisible)
    {
        if (inVisible)
        {
            // Showing recomputes z from the current offset; hiding drops sprite and icon to z -1.
            this.UpdateOffset(this.Offset);
        }
        else
        {
            if (this.DisplaySprite != null)
            {
                this.DisplaySprite.ZIndex = -1;
            }
            if (this._workerTypeIcon != null)
            {
                this._workerTypeIcon.ZIndex = -1;
            }
        }
    }

    public void SetTilePosition(Vector2 inPosition)
    {
        // GameObject must be set. Example: pixel (70, 120) with anchor offset (10, 20) gives (60,
        // 100).
        this.Offset = new Vector2(inPosition.x - this.GameObject.OffsetX, inPosition.y - this.GameObject.OffsetY);
    }

    public bool AddItem(Item inItem)
    {
        // One item at a time: a second item or a null item is rejected with false.
        if (_currentItem != null || inItem == null)
        {
            return false;
        }

        _currentItem = inItem;
        _currentItem.DisplaySprite = SpriteHelper.CreateSprite(-5, -30, inItem, this.DisplaySprite);
        this.UpdateOffset(Offset);
        return true;
    }

    public bool CarriesItem()
    {
        return _currentItem != null;
    }

    public Item RemoveItem()
    {
        if (_currentItem == null) { return null; }

        Item lReturnObject = _currentItem;
        _currentItem = null;
        // The returned item has its sprite freed and cleared.
        lReturnObject.DisplaySprite?.Free();
        lReturnObject.DisplaySprite = null;
        return lReturnObject;
    }

    public void UpdateOffset(Vector2 inNewVector)
    {
        this.Offset = inNewVector;

        if (this.DisplaySprite != null)
        {
            // One above the z index at this pixel position; the item sprite and icon are fixed at
            // z 1.
            this.DisplaySprite.ZIndex = SpriteHelper.CalculateZIndex((int) inNewVector.x, (int) inNewVector.y) + 1;
        }
        if (this._currentItem?.DisplaySprite != null)
        {
            this._currentItem.DisplaySprite.ZIndex = 1;
        }
        if (this._workerTypeIcon != null)
        {
            this._workerTypeIcon.ZIndex = 1;
        }
    }

    public NpcSaveState GetSaveState()
    {
        // Positions are truncated to whole numbers, a missing building is saved as id 0, and the
        // held item is saved by name only.
        return new NpcSaveState()
        {
            NpcId = NpcId,
            Type = Type,
            Health = Health,
            NationId = Nation.NationId,
            AssociatedBuildingId = AssociatedBuilding?.BuildingId ?? 0,

            WorkerIcon = WorkerItemString,
            ItemCurrentlyHolding = _currentItem?.Name,

            PositionX = (int) CurrentPosition.x,
            PositionY = (int) CurrentPosition.y,
            OffsetPositionX = (int) Offset.x,
            OffsetPositionY = (int) Offset.y,
        };
    }

    public void SetSaveState(NpcSaveState inState, Nation inParentNation)
    {
        this._map = inParentNation.Map;
        NpcId = inState.NpcId;
        Type = inState.Type;
        Health = inState.Health;
        CurrentPosition = new Vector2(inState.PositionX, inState.PositionY);
        Offset = new Vector2(inState.OffsetPositionX, inState.OffsetPositionY);
        WorkerItemString = inState.WorkerIcon;

        Nation = inParentNation;
        if (inState.AssociatedBuildingId > 0)
        {
            // The parent nation's buildings must already be restored; First throws if the id is
            // missing.
            AssociatedBuilding = inParentNation.BuildingList.First(inItem => inItem.BuildingId == inState.AssociatedBuildingId);
        }
        if (!string.IsNullOrEmpty(inState.WorkerIcon))
        {
            ObjectLoadHelper.SetSlimeWorkerTypeIcon(inState.WorkerIcon, this);
        }
        if (!string.IsNullOrEmpty(inState.ItemCurrentlyHolding))
        {
            // If DisplaySprite is still null here, Offset goes to the fallback field.
            _currentItem = ObjectLoadHelper.GetItem(inState.ItemCurrentlyHolding, Nation);
            _currentItem.DisplaySprite = SpriteHelper.CreateSprite(-5, -30, _currentItem, DisplaySprite);
            UpdateOffset(Offset);
        }
    }
}
