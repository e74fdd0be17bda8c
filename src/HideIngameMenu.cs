/*
 * Escape handler that closes an open menu by queueing its node for freeing, and returns no
 * follow-up handler.
 */
using HexagonGameProject.Data.Code.UI;

namespace HexagonGameProject.Data.Code {
  public class HideIngameMenu : IEscapeableObject {
    private MenuButtonList _node;
    public HideIngameMenu(MenuButtonList inList) {
      _node = inList;
    }
    
    public IEscapeableObject Escape() {
      _node.QueueFree();
      return null;
    }
  }
}
