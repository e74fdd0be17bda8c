/*
 * Holds the game map as a flat tile array, the list of nations, the pending map actions and
 * helpers that keep a back reference to the map. Each frame, Process runs the UI button timer.
 * Unless the game is paused, it then runs the in-game timer, a slice of each pending map action
 * and each nation's own Process. Buildings and NPCs are created here and handed to their nation,
 * and tile and pixel coordinates are converted with odd rows shifted by half a tile. Saving stores
 * only seed and size for the terrain, and loading regenerates the terrain from them before
 * restoring objects, nations and items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;
using HexagonGameProject.Data.Code;
using HexagonGameProject.Data.Code.Model;
using HexagonGameProject.Data.Code.Helper;
using HexagonGameProject.Data.Code.Model.Tutorial;

public class GameMapInformation : ISaveableObject<GameSaveState>
{
    public InGameOverlayState Menu;
    public TileMap BaseTileMap;

    /// <summary>
    /// Column-major storage of Width * Height cells: cell (x, y) sits at Height * x + y, as filled
    /// by _prepareMapWithNewSize and read by GetCell.
    /// </summary>
    private GameTileInformation[] TileArray;

    public AssetLibrary AssetLibrary;
    /// <summary>
    /// Building type the host player is placing; AddBuilding clears it after a host placement, and
    /// InGameLeftSelector compares against it to toggle placement.
    /// </summary>
    internal string BuildingToPlace;

    public int TileHeight = 30;
    public int TileWidth = 35;
    private bool _gamePaused;
    

    public BuildingPositionHelper BuildingPositionHelper = new BuildingPositionHelper();
    public ItemPositionHelper ItemPositionHelper = new ItemPositionHelper();
    public WorldObjectPositionHelper WorldObjectPositionHelper = new WorldObjectPositionHelper();
    public InputHelper InputHelper;
    public TutorialHelper TutorialHelper;
    public ItemLockHelper ItemLockHelper;

    public int Width { get; private set; }
    public int Height { get; private set; }
    public int Seed { get; set; }

    public bool GamePaused
    {
        get { return _gamePaused; }
        // Pausing drops the engine frame rate to 30 and reports speed 0 to the menu; resuming
        // restores the configured MaxFps and speed 1. Menu is dereferenced without a null check,
        // so it must be assigned before this is set.
        set
        {
            _gamePaused = value;
            Godot.Engine.TargetFps = _gamePaused ? 30 : Settings.Get().MaxFps;
            Menu.UpdateGameSpeed(_gamePaused ? 0 : 1);
        }
    }

    /// <summary>
    /// The button timer keeps running while paused so UI clicks still work; the in-game timer stops
    /// with the game.
    /// </summary>
    private TimerSupport _buttonTimerSupport = new TimerSupport();
    private TimerSupport _ingameTimerSupport = new TimerSupport();


    private List<NPCTextureMap> _npcTextureMapList;
    public GlobalDataCache Cache = new GlobalDataCache();
    public DebugStatistics Debug = new DebugStatistics() {DebugEnabled = false};

    private List<Nation> _nationList;
    public ITimerSupport ButtonTimer => _buttonTimerSupport;
    public ITimerSupport IngameTimer => _ingameTimerSupport;

    private int _npcIdEnumerator = 1;

    public GameMapInformation(int inWidth, int inHeight, string inAssetFile)
    {
        // The host nation, id 1, is created first; the asset library stays null when no asset file
        // is given.
        _nationList = new List<Nation>() {new Nation(1, this) {Name = "Player"}};
        _prepareMapWithNewSize(inWidth, inHeight);
        if (!string.IsNullOrEmpty(inAssetFile))
        {
            AssetLibrary = new AssetLibrary(inAssetFile);
        }

        // Both helpers get a back reference to this map; Menu, BaseTileMap and InputHelper are not
        // set by this constructor.
        ItemLockHelper = new ItemLockHelper() {Map = this};
        TutorialHelper = new TutorialHelper() {Map = this};
        TutorialHelper.SetDefaultTutorial();
    }

    private void _prepareMapWithNewSize(int inWidth, int inHeight)
    {
        Width = inWidth;
        Height = inHeight;
        TileArray = new GameTileInformation[Width * Height];
        for (int i = 0; i < Width; i++)
        {
            for (int j = 0; j < Height; j++)
            {
                // Example: with Height 3, cell (2, 1) is stored at index 3 * 2 + 1 = 7. Calling
                // this again replaces every tile.
                this.TileArray[this.Height * i + j] = new GameTileInformation(this, i, j);
            }
        }
    }

    public void StartNationStatistics()
    {
        _nationList.ForEach(inItem => { inItem.StartNationStatistics(); });
    }

    public GameTileInformation GetCell(int inX, int inY)
    {
        // Coordinates must satisfy IsPositionValidCell; they are not checked here.
        return this.TileArray[this.Height * inX + inY];
    }

    public GameTileInformation GetCell(Vector2 inVector)
    {
        return this.GetCell((int) inVector.x, (int) inVector.y);
    }

    public Building AddBuilding(int inX, int inY, string inBuildingType, Nation inNation)
    {
        if (string.IsNullOrEmpty(inBuildingType))
        {
            return null;
        }

        if (!this.IsPositionValidCell(inX, inY))
        {
            return null;
        }

        // A throwaway building from the config only tests the footprint at this position; the
        // nation creates the real one below.
        if (!BuildingHelper.CanAddBuildingAtPosition(
            BuildingHelper.FromConfig(inBuildingType, this, NewBuildingState.New), 
            new Vector2(inX, inY),
            true
            ))
        {
            return null;
        }

        Building lNewBuilding = inNation.AddBuilding(inX, inY, inBuildingType);
        // Only a host placement ends the player's placement mode; other nations leave
        // BuildingToPlace untouched.
        if (inNation.IsHostNation())
        {
            this.BuildingToPlace = null;
        }
        return lNewBuilding;
    }

    public bool IsPositionValidCell(float inX, float inY)
    {
        if (inX < 0 || inY < 0)
        {
            return false;
        }

        // Fractional values are accepted: with Width 4, x = 3.5 is valid and x = 4 is not.
        return !(inX >= this.Width) && !(inY >= this.Height);
    }

    public NPCSlime AddNPC(int inX, int inY, Nation inNation, NpcTypeEnum inType = NpcTypeEnum.Porter)
    {
        WorldObject lGameObject = GameObjectHelper.FromConfig(ObjectLoadHelper.NPCSlimeVillagerKey, inNation.Map.AssetLibrary);
        NPCSlime lSlime = new NPCSlime(this, new Vector2(inX, inY), inType) {Nation = inNation, GameObject = lGameObject};
        Vector2 lPixelVector = this.TileToPixel(new Vector2(inX, inY));

        // Without a tile map the NPC gets no sprite, and NPCSlime keeps its offset in a field
        // instead.
        if (this.BaseTileMap != null)
        {
            if (_npcTextureMapList == null)
            {
                // The texture map list is loaded once on first use, and its first entry goes to
                // every NPC.
                _npcTextureMapList = ObjectLoadHelper.LoadNPCTextureMapList();
            }

            lSlime.TextureMap = _npcTextureMapList[0];
            lSlime.DisplaySprite = new Sprite();
            lSlime.DisplaySprite.SelfModulate = inNation.NpcModulateColor;
            lSlime.DisplaySprite.ZIndex = SpriteHelper.CalculateZIndex((int) lPixelVector.x, (int) lPixelVector.y) + 1;

            lSlime.TextureMap.SetTextureForMovement(lSlime.DisplaySprite, new Vector2(0, 0));

            lSlime.AddToNode(this.BaseTileMap);
        }

        // GameObject was assigned above, which SetTilePosition needs for its anchor offset.
        lSlime.SetTilePosition(lPixelVector);
        lSlime.NpcId = _npcIdEnumerator++;
        inNation.AddNPC(lSlime);
        return lSlime;
    }

    private List<MapAction> _mapActionList = new List<MapAction>();

    public Nation GetHostNation()
    {
        // First throws when no nation reports itself as host.
        return _nationList.First(inItem => inItem.IsHostNation());
    }

    public Nation AddNation()
    {
        Nation lNation = NationHelper.GetNewNation(_nationList, this);
        _nationList.Add(lNation);

        return lNation;
    }

    public List<T> GetNationInformation<T>(Func<Nation, T> inActionOnNation)
    {
        return _nationList.Select(inItem => inActionOnNation.Invoke(inItem)).ToList();
    }

    public void Process(float inDelta)
    {
        System.Diagnostics.Stopwatch lStopwatch = Debug.NewStopwatch();
        _writeDebugLog(inDelta);
        this.Menu?.UpdateGameEngineInformation();
        this._buttonTimerSupport.Process(inDelta);

        if (this.GamePaused)
        {
            return;
        }

        this._ingameTimerSupport.Process(inDelta);
        // Map actions run before the nations. Time is recorded only for unpaused frames, because
        // the paused path returns early.
        this._workOnMapActions();

        foreach (Nation lNation in _nationList)
        {
            lNation.Process(inDelta);
        }
        Debug.AddTime(lStopwatch, "Allgemeine Berechnungszeit");
    }

    private void _writeDebugLog(float inDelta)
    {
        string lLogEntry = Debug.GetLogAfterTime(1, inDelta);
        if (lLogEntry != null)
        {
            GameEventHandler.Get().Log("\n" + lLogEntry, null);
        }
    }

    private void _workOnMapActions()
    {
        // Walks backwards so removing a finished action does not shift entries still to be
        // visited.
        for (int i = _mapActionList.Count - 1; i >= 0; i--)
        {
            // A budget of 300 positions is split across pending actions and divided by each Weight
            // using integer division. Example: 3 actions with Weight 2 give 300 / 3 / 2 = 50
            // positions; a result of 0 processes none. Count is re-read each pass, so a removal
            // enlarges the share of actions visited afterwards.
            int lPositionCount = 300 / this._mapActionList.Count / this._mapActionList[i].Weight;
            var lCurrentAction = _mapActionList[i];
            foreach (Vector2 lVector2 in lCurrentAction.GetPositionEnumerator().Take(lPositionCount))
            {
                lCurrentAction.ActionOnPosition(lVector2);
            }
            if (lCurrentAction.IsFinished)
            {
                this._mapActionList.RemoveAt(i);
            }
        }
    }

    public void RemoveMapAction<T>()
    {
        for (int i = _mapActionList.Count - 1; i >= 0; i--)
        {
            // The type test also matches subclasses of T, and every matching action is removed,
            // not only the first.
            if (_mapActionList[i] is T)
            {
                this._mapActionList.RemoveAt(i);
            }
        }
    }

    public void AddMapAction(MapAction inNewMapAction)
    {
        this._mapActionList.Add(inNewMapAction);
    }

    public Vector2 TileToPixel(Vector2 inTileVector)
    {
        // Odd rows shift right by half a tile width, integer-divided. With 35 x 30 tiles, tile (2,
        // 4) maps to (70, 120) and tile (2, 3) to (70 + 17, 90).
        if (inTileVector.y % 2 == 0)
        {
            return new Vector2(inTileVector.x * TileWidth, inTileVector.y * TileHeight);
        }
        return new Vector2(inTileVector.x * TileWidth + TileWidth / 2, inTileVector.y * TileHeight);
    }
    
    public Vector2 PixelToTile(Vector2 inPixelVector)
    {
        float x = inPixelVector.x / TileWidth;
        float y = inPixelVector.y / TileHeight;

        // A whole-number column is returned unchanged, and a fractional one has 0.5 subtracted.
        // Example: pixel (70, 120) gives (2, 4), and pixel (87.5, 90) gives (2, 3).
        if (x % 1 == 0)
        {
            return new Vector2(x, y);
        }
        return new Vector2(x - 0.5f, y);
    }

    public void SetSaveState(GameSaveState inState)
    {
        // Order matters: resize, regenerate terrain from the saved seed, overwrite cells with
        // saved world objects, rebuild nations, then items, since each item looks up its nation by
        // id.
        _prepareMapWithNewSize(inState.MapWidth, inState.MapHeight);
        NewGameSettings lNewGameSettings = new NewGameSettings(inState.MapWidth, inState.MapHeight, inState.NationList.Count);
        GameWorldCreationHelper.GenerateMapWithNewSeed(this, lNewGameSettings, inState.MapSeed);

        foreach (var lItem in inState.WorldObjectList)
        {
            var lCell = GetCell(lItem.X, lItem.Y);
            lCell.GameObject = GameObjectHelper.FromConfig(lItem.Name, null);
            lCell.GameObject.Count = lItem.Count;
        }

        _nationList = inState.NationList.Select(inItem =>
        {
            var lNation = new Nation(inItem.NationId, this);
            lNation.SetSaveState(inItem);
            return lNation;
        }).ToList();

        foreach (var lItem in inState.ItemList)
        {
            var lCell = GetCell(lItem.X, lItem.Y);
            // First throws if an item names a nation id missing from the restored list.
            var lItemStack = ItemHelper.GetItem(lItem.Name, _nationList.First(inNation => inNation.NationId == lItem.NationId));
            lItemStack.Count = lItem.Count;
            lCell.ItemStack = lItemStack;
        }

        TutorialHelper.SetSaveState(inState.Tutorial);
    }

    public GameSaveState GetSaveState()
    {
        // Terrain is not stored, because seed, width and height are enough for SetSaveState to
        // regenerate it.
        return new GameSaveState()
        {
            MapSeed = Seed,
            MapWidth = Width,
            MapHeight = Height,
            WorldObjectList = this.WorldObjectPositionHelper.GetSaveState(),
            ItemList = this.ItemPositionHelper.GetSaveState(),
            NationList = _nationList.Select(inItem => { return inItem.GetSaveState(); }).ToList(),
            Tutorial = TutorialHelper.GetSaveState()
        };
    }
}
