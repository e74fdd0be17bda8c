/*
 * Escape handler that opens the in-game menu. Its single button clears escape handling and
 * switches to the main menu scene. The list is attached under the stored node, and a
 * HideIngameMenu is returned so that the next escape closes it.
 */
using Godot;
using HexagonGameProject.Data.Code.Helper;
using HexagonGameProject.Data.Code.UI;

namespace HexagonGameProject.Data.Code {
  public class ShowIngameMenu : IEscapeableObject {
    private Node _node;
    private GameMapInformation _map;

    public ShowIngameMenu(Node inNode, GameMapInformation inMap) {
      _node = inNode;
      _map = inMap;
    }
    
    public IEscapeableObject Escape() {
      MenuButtonList tmpList = SceneLoaderHelper.LoadMenuButtonList();
      tmpList.AddButton("Neues Spiel", () => {
        EscapeEventHandler.SetEmptyAction();
        EscapeEventHandler.Clear();
        _node.GetTree().ChangeScene("res://Menu/MainMenu.tscn");
      });
      _node.AddChild(tmpList, false);
      return new HideIngameMenu(tmpList);
    }
  }
}
