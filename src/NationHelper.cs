/*
 * Creates the next nation for a map. The first nation gets id 1 and the name Player, and later
 * ones are AI nations with the next id, a slime colour derived from that id, and a name taken from
 * config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public static class NationHelper
    {
        public static Nation GetNewNation(List<Nation> inExistingNationList, GameMapInformation inMap)
        {
            if (inExistingNationList.Count == 0)
            {
                return new Nation(1, inMap)
                {
                    Name = "Player"
                };
            }

            // Ids follow the highest existing id, so gaps are not reused; ids 1 and 3 give 4.
            var tmpId = inExistingNationList.Max(inItem => inItem.NationId) + 1;

            var tmpNation = new Nation(tmpId, inMap)
            {
                Type = NationType.AI
            };


            tmpNation.NpcModulateColor =
                GameObjectHelper.GetNpcSlimeColor(tmpNation.NationId, inMap.AssetLibrary);

            // load names
            var tmpNameDict = GameObjectHelper.GetDictionaryFromConfig(Settings.NationKey, inMap.AssetLibrary);
            // Names already held by existing nations are filtered out before one is picked at
            // random.
            var tmpList = GameObjectHelper.GetStringListFromConfig(tmpNameDict, "Nation", "Name")
                .Where(inItem =>
                    inExistingNationList.Any(inNation => inNation.Name == inItem) == false).ToList();

            if (tmpList.Count > 0)
            {
                // random unused town name
                tmpNation.Name = tmpList[new Random().Next(tmpList.Count)];
            }
            else
            {
                // use nation name as a backup
                tmpNation.Name = "Nation" + tmpId;
            }
            
            return tmpNation;
        }
    }
}
