using Core.Utils;

public class DrawItDebugPage : EllavioDebugPage
{
    public override void Config(string title)
    {
        base.Config(title);
        m_lines.Add("Average score queue: " + OpponentManager.GetAverageScoreForDebug());
        m_lines.Add("Player level: " + DrawingDataParse.Instance.GetCurrentLevel());
    }
}

public class DrawItWordsDebugPage : EllavioDebugPage
{
    public override void Config(string title)
    {
        base.Config(title);
        foreach (InventoryItem pack in InventoryItemManager.Instance.GetInventoryItemsByCategory("word_packs"))
        {
            if (InventoryItemManager.Instance.GetPlayerOwnsInventoryItem(pack))
            {
                m_lines.Add(pack.code + ": " + string.Join(", ", WordsManager.Instance.GetPack(pack.code).constantNames));
            }
        }
    }
}
