/// <summary>
/// Serializable pair of a loot item and a count.
/// </summary>
[System.Serializable]
public class InventoryEntry
{
    public LootItemScriptableObject loot;
    public int count;
}
