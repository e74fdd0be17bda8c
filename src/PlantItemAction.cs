/*
 * Plants a resource on the NPC's current tile. The carried item is removed, and a world object is
 * built from the config at WorldObjects/ plus the resource name. A sprite for it is created at the
 * tile's pixel position, and the tile is given both. The grow stages from the same config are then
 * loaded into a GrowingWorldObject, which is initialized before the lock token is released. Abort
 * releases the token as well.
 */
using System.Collections.Generic;
using Godot;

namespace HexagonGameProject.Data.Code {
  public class PlantItemAction : NPCAction {
    private GameMapInformation _map;
    private string _resource;
    private RemoveLockToken _token;

    public PlantItemAction(INpcSlime inNpc, GameMapInformation inMap, string inResource, RemoveLockToken inToken) :
      base(inNpc) {
      _map = inMap;
      _resource = inResource;
      _token = inToken;
    }

    public override GameAction Process(float inDelta) {
      GameTileInformation tmpInformation = _map.GetCell(npc.CurrentPosition);
      npc.RemoveItem();
      Vector2 tmpWorldPosition = _map.TileToPixel(npc.CurrentPosition);
      // The new sprite shares the NPC sprite's parent node; without a display sprite, the parent
      // passed on is null.
      Node tmpParentNode = (npc as NPCSlime).DisplaySprite?.GetParent();
      string tmpGameObjectPath = "WorldObjects/" + _resource;
      WorldObject tmpObject = GameObjectHelper.FromConfig(tmpGameObjectPath, _map.AssetLibrary);
      Sprite tmpNewSprite =
        SpriteHelper.CreateSprite((int) tmpWorldPosition.x, (int) tmpWorldPosition.y, tmpObject, tmpParentNode);
      tmpInformation.ObjectNode = tmpNewSprite;
      tmpInformation.GameObject = tmpObject;
      List<GrowStage> tmpGrowStageList = LoadGrowStages(tmpGameObjectPath);
      GrowingWorldObject tmpGrowingObject = new GrowingWorldObject(tmpInformation, tmpGrowStageList);
      tmpGrowingObject.Initialize();
      _token.RemoveLock();
      return base.Process(inDelta);
    }

    private List<GrowStage> LoadGrowStages(string inResource) {
      Dictionary<string, Dictionary<string, string>> tmpConfig =
        GameObjectHelper.GetDictionaryFromConfig(inResource, _map.AssetLibrary);
      // Stage names are read with the keys action and Grow. Each name then serves as the section
      // holding that stage's settings.
      List<string> tmpActionList = GameObjectHelper.GetStringListFromConfig(tmpConfig, "action", "Grow");
      List<GrowStage> tmpReturnList = new List<GrowStage>();
      foreach (var tmpStageName in tmpActionList) {
        GrowStage tmpStage = new GrowStage {
          OffsetX = GameObjectHelper.GetIntFromConfig(tmpConfig, tmpStageName, "OffsetX", 0),
          OffsetY = GameObjectHelper.GetIntFromConfig(tmpConfig, tmpStageName, "OffsetY", 0),
          Duration = float.Parse(GameObjectHelper.GetStringFromConfig(tmpConfig, tmpStageName, "Duration", ""))
        };
        string tmpTextureString = GameObjectHelper.GetStringFromConfig(tmpConfig, tmpStageName, "BaseTexture", "");
        if (!string.IsNullOrEmpty(tmpTextureString)) {
          tmpStage.BaseTexture = ResourceLoader.Load("res://Data/" + tmpTextureString) as Texture;
        }

        tmpReturnList.Add(tmpStage);
      }

      return tmpReturnList;
    }

    public override GameAction Abort() {
      _token.RemoveLock();
      return base.Abort();
    }
  }
}
