using Core.Utils;

public class WordPacksScreen
{
    public static void GetWordPacksOwnedAndTotal(ref int owned, ref int total)
    {
        foreach (InventoryItem pack in InventoryItemManager.Instance.GetInventoryItemsByCategory("word_packs"))
        {
            total++;
            if (InventoryItemManager.Instance.GetPlayerOwnsInventoryItem(pack))
            {
                owned++;
            }
        }
    }
}
