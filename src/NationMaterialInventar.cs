/*
 * Keeps a running count per item name for one nation and ignores items of any other nation.
 * ItemCreated and ItemRemoved change the count by one, creating the entry at 0 first, so a removal
 * before any creation leaves -1. CurrentItemCount returns 0 for unknown names, and
 * GetCurrentInventar returns a new list of name/count pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace HexagonGameProject.Data.Code {
  public class NationMaterialInventar {
    
    private Nation _nation;
    private Dictionary<string, int> _itemCount = new Dictionary<string, int>();
    
    public NationMaterialInventar(Nation inNation) {
      _nation = inNation;
    }

    public int CurrentItemCount(Item inItem) {
      if (_itemCount.TryGetValue(inItem.Name, out int value)) {
        return value;
      }
      return 0;
    }

    public void ItemCreated(Item inItem) {
      if (inItem.Nation == _nation) {
        if (!_itemCount.ContainsKey(inItem.Name)) {
          _itemCount[inItem.Name] = 0;
        }
        _itemCount[inItem.Name]++;
      }
    }

    public void ItemRemoved(Item inItem) {
      if (inItem.Nation == _nation) {
        if (!_itemCount.ContainsKey(inItem.Name)) {
          _itemCount[inItem.Name] = 0;
        }
        _itemCount[inItem.Name]--;
      }
    }

    public List<Tuple<string, int>> GetCurrentInventar() {
      return _itemCount.Select(inItem => new Tuple<string, int>(inItem.Key, inItem.Value)).ToList();
    }
  }
}
