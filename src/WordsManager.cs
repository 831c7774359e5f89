using System.IO;
using System.Linq;
using Core.Utils;
using DrawItServerObject;
using Newtonsoft.Json;
using UnityEngine;

public class WordAccessor
{
    public string m_wordID;
    public string m_localisationKey;
}

/// <summary>
/// The word packs from Assets/Settings/WordPacks.json. A word's ID is its constant name, the name
/// the drawings and the use counts are kept under.
/// </summary>
public class WordsManager : MonoSingleton<WordsManager>
{
    private WordPacks m_wordPacks;

    public WordPacks.Pack GetPack(string inventoryItemCode)
    {
        if (m_wordPacks == null)
        {
            string json = File.ReadAllText(Path.Combine(Application.dataPath, "Settings/WordPacks.json"));
            m_wordPacks = JsonConvert.DeserializeObject<WordPacks>(json);
        }
        return m_wordPacks.packs.FirstOrDefault(p => p.inventoryItemCode == inventoryItemCode);
    }

    public WordAccessor GetWordAccessor(string constantName)
    {
        return new WordAccessor { m_wordID = constantName, m_localisationKey = "Words." + constantName };
    }
}
