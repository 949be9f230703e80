/*
 * Serializable group of loot items that share one chance value.
 */
using System.Collections.Generic;

[System.Serializable]
public class LootGroup
{
    public float chance;
    public List<LootItemScriptableObject> loots = new List<LootItemScriptableObject>();
}
