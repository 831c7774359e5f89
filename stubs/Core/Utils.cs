// Stand-in for the maker's shared framework: base behaviours, singletons, save data and the market (items, bank), kept in PlayerPrefs.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Core.Utils
{
    public class BaseBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void Start() { }
        protected virtual void Update() { }
        protected virtual void OnDestroy() { }
    }

    public class MonoSingleton<T> : BaseBehaviour where T : MonoBehaviour, new()
    {
        private static T s_instance;

        /// <summary>The live T in the scene, else a new object holding one.</summary>
        public static T Instance
        {
            get
            {
                if (s_instance == null) s_instance = Object.FindObjectOfType<T>();
                if (s_instance == null) s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return s_instance;
            }
        }
    }

    public class SaveDataManager : MonoSingleton<SaveDataManager>
    {
        public static string GetString(string key, string defaultValue = "") { return PlayerPrefs.GetString(key, defaultValue); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
        public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
        public static int GetInt(string prefix, string id, int defaultValue) { return PlayerPrefs.GetInt(prefix + id, defaultValue); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
        public static void SetInt(string prefix, string id, int value) { PlayerPrefs.SetInt(prefix + id, value); }
        public static bool GetBool(string key, bool defaultValue = false) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1; }
        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

        public void Save() { PlayerPrefs.Save(); }
    }

    public class InventoryItem
    {
        public string code;
        public string clientID;
        public string category;
        public int itemRarityID;
        public bool free;
    }

    public class ItemRarity
    {
        public int id;
        public float weight;
    }

    /// <summary>Items, rarities and starting balances come from Assets/Settings/Market.json; only free items are owned
    /// unless a purchase was recorded under ITEM_OWNED_&lt;code&gt;, which nothing here records.</summary>
    public class InventoryItemManager : MonoSingleton<InventoryItemManager>
    {
        internal class MarketData
        {
            public List<InventoryItem> items;
            public List<ItemRarity> rarities;
            public Dictionary<string, int> balances;
        }

        internal static MarketData Data
        {
            get { return JsonConvert.DeserializeObject<MarketData>(File.ReadAllText(Path.Combine(Application.dataPath, "Settings/Market.json"))); }
        }

        private MarketData m_data;

        private MarketData Market { get { return m_data ?? (m_data = Data); } }

        public List<InventoryItem> GetInventoryItemsByCategory(string category)
        {
            return Market.items.Where(i => i.category == category).ToList();
        }

        public bool GetPlayerOwnsInventoryItem(InventoryItem item)
        {
            return item.free || SaveDataManager.GetBool("ITEM_OWNED_" + item.code);
        }

        public ItemRarity GetInventoryItemRarietyWithID(int id)
        {
            return Market.rarities.FirstOrDefault(r => r.id == id);
        }
    }

    public class BankManager : MonoSingleton<BankManager>
    {
        private Dictionary<string, int> m_startingBalances;

        public int GetCurrencyBalance(string currency)
        {
            m_startingBalances = m_startingBalances ?? InventoryItemManager.Data.balances;
            m_startingBalances.TryGetValue(currency, out int start);
            return SaveDataManager.GetInt("BANK_", currency, start);
        }
    }

    public class MutationHistoryManager : MonoSingleton<MutationHistoryManager>
    {
        public void DoBankTransaction(string currency, int amount, string reason)
        {
            int balance = BankManager.Instance.GetCurrencyBalance(currency) + amount;
            SaveDataManager.SetInt("BANK_", currency, balance);
            Debug.Log("[Bank] " + reason + ": " + amount + " " + currency + ", balance " + balance);
        }
    }

    /// <summary>The theme objects the scene holds, found by their object's name, which is the item's clientID.</summary>
    public class InventoryItemThemeManager : MonoSingleton<InventoryItemThemeManager>
    {
        public List<MonoBehaviour> m_themes = new List<MonoBehaviour>();

        public MonoBehaviour GetItemInformation(string clientID)
        {
            return m_themes.FirstOrDefault(t => t.name == clientID);
        }
    }
}

namespace Kanga { }
namespace Kanga.Market { }
namespace KangaObjects { }
namespace Evrario.Market { }
namespace EvrarioObjects { }
