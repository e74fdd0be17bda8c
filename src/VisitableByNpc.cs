/*
 * Tracks the NPCs currently visiting an object; StopAllVisits makes each one abort its action and
 * then empties the list.
 */
using System.Collections.Generic;

namespace HexagonGameProject.Data.Code
{
    public class VisitableByNpc : IVisitableByNpc
    {
        List<INpcSlime> _npcList = new List<INpcSlime>();
        public void AddVisitor(INpcSlime inNpc)
        {
            this._npcList.Add(inNpc);
        }

        public void RemoveVisitor(INpcSlime inNpc)
        {
            this._npcList.Remove(inNpc);
        }

        public void StopAllVisits()
        {
            // Walks backwards, so an abort that removes its own entry leaves the remaining lower
            // indices valid.
            for (int i = this._npcList.Count - 1; i >= 0; i--)
            {
                this._npcList[i].AbortCurrentAction();
            }

            this._npcList.Clear();
        }

        public bool IsEmpty()
        {
            return this._npcList.Count == 0;
        }
    }
}
