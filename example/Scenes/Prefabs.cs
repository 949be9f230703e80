// The host's prefabs and assets: what the Resources folder would hold for PhotonNetwork.Instantiate.
using System.Collections.Generic;
using UnityEngine;

namespace GameExample
{
    public static class Prefabs
    {
        // Every LootItemScriptableObject of the game, built once; MatchScene hands them to GameManager and the loot spawners.
        public static LootItemScriptableObject[] Loots = new LootItemScriptableObject[0];
        public static LootItemScriptableObject Loot(string spawnableName) => System.Array.Find(Loots, l => l.spawnableName == spawnableName);

        public static Dictionary<string, GameObject> BuildAll()
        {
            var cache = new Dictionary<string, GameObject>();
            return cache;
        }
    }
}
