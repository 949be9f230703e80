// Inspector row of InventoryManager.StockDisplay; nothing reads its members, so it has none.
[System.Serializable]
public class StockEntry
{
}
