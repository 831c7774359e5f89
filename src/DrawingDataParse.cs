/*
 * Chooses the word pairs for a game from word packs the player owns, then loads pre-converted
 * drawing sets for those words from Resources. It also hands single drawings to the AI players.
 * LoadDataForLevel builds the pairs and starts one LoadSync coroutine per word. Each coroutine
 * appends a list of drawings to m_data, and once every one has finished,
 * GameEvents.SendLoadFinished is sent. GetData and GetNewDrawingForWord find a word's list and
 * cycle through it with one saved index that all words share. ReadJsonWriteBinary converts JSON
 * files under the data path into the binary files that LoadSync reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using KangaObjects;
using Newtonsoft.Json;
using UnityEngine;
using Kanga.Market;
using Core.Utils;


public class DrawingDataParse : MonoBehaviour {

    /// <summary>
    /// Pairs are capped at 15. WORDS_FOR_GAME counts single words, two per pair, so 30 words also
    /// means 15 pairs.
    /// </summary>
    const int WORD_PAIRS_FOR_GAME = 15;
    const int WORDS_FOR_GAME = 30;

    /// <summary>
    /// One inner list per loaded word, each holding that word's drawings. Entries follow the order
    /// in which loads finish.
    /// </summary>
    public List<List<DataSet>> m_data = new List<List<DataSet>>();

    List<WordPair> m_wordPairsThisLevel;

    /// <summary>
    /// Set by the first Awake only; later instances leave it unchanged.
    /// </summary>
    public static DrawingDataParse Instance;

    public class WordPair
    {
        public string word1;
        public string word2;

        public WordPair(string _one, string _two)
        {
            word1 = _one;
            word2 = _two;
        }
    }

    public class WordSort
    {
        public string word;
        public float weight;

        public WordSort(string _word, float _weight)
        {
            word = _word;
            weight = _weight;
        }
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public int GetCurrentLevel()
    {
        // The level is kept in PlayerPrefs and starts at 0.
        return PlayerPrefs.GetInt("PLAYER_LEVEL", 0);
    }

    public void LevelUp()
    {
        PlayerPrefs.SetInt("PLAYER_LEVEL", GetCurrentLevel() + 1);
    }

    static int SortWords(WordSort p1, WordSort p2)
    {
        // Ascending by weight, so the lowest weights are picked first.
        return p1.weight.CompareTo(p2.weight);
    }

    public void GetWordPairsForThisGame()
    {
        List<WordSort> wordSorts = new List<WordSort>();

        if (m_wordPairsThisLevel == null)
        {
            m_wordPairsThisLevel = new List<WordPair>();
        }

        m_wordPairsThisLevel.Clear();

        System.Random rand = new System.Random();

        // Packs named by these two saved codes are left out of the random pool and injected after
        // pairing.
        string packcode = SaveDataManager.GetString("MUST_INCLUDE_WORD_PACK_CODE", String.Empty);
        string packcodeSpinAgain = SaveDataManager.GetString("MUST_INCLUDE_WORD_PACK_CODE_SPIN_AGAIN", String.Empty);

        //We need all recommended words
        List<InventoryItem> wordPacks = InventoryItemManager.Instance.GetInventoryItemsByCategory("word_packs");
        for (int index = 0; index < wordPacks.Count; index++)
        {
            InventoryItem pack = wordPacks[index];

            //We only want words the player owns
            if (InventoryItemManager.Instance.GetPlayerOwnsInventoryItem(pack))
            {
                DrawItServerObject.WordPacks.Pack ws = WordsManager.Instance.GetPack(pack.code);

                if ((ws != null) && (ws.inventoryItemCode != packcode) && (ws.inventoryItemCode != packcodeSpinAgain))
                {
                    for (int i = 0; i < ws.constantNames.Length; i++)
                    {
                        // Weight is (times used + 1) × a random value in [0,1). An unused word
                        // falls in [0,1), while a word used 3 times falls in [0,4), so less used
                        // words tend to sort earlier.
                        int count = SaveDataManager.GetInt("TIMES_WORD_USED_", ws.constantNames[i], 0) + 1;
                        wordSorts.Add(new DrawingDataParse.WordSort(ws.constantNames[i], count * (float)rand.NextDouble()));
                    }
                }
            }
        }

        // With no owned words, the pair list stays empty and the saved pack codes are not cleared.
        if (wordSorts.Count > 0)
        {
            wordSorts.Sort(SortWords);

            int index = 0;
            string word1 = string.Empty;
            string word2 = string.Empty;

            int count = WORDS_FOR_GAME;
            int found = 0;
            // Pairs are taken from consecutive sorted entries, two at a time, until 15 pairs
            // exist or the list runs out. A pair is skipped if it repeats a word from the previous
            // accepted pair.
            while (found < count && index + 1 < wordSorts.Count)
            {
                if ((wordSorts[index].word != word1) && (wordSorts[index].word != word2)
                     && (wordSorts[index + 1].word != word1) && (wordSorts[index + 1].word != word2))
                {
                    m_wordPairsThisLevel.Add(new DrawingDataParse.WordPair(wordSorts[index].word, wordSorts[index + 1].word));
                    word1 = wordSorts[index].word;
                    word2 = wordSorts[index + 1].word;
                    // found counts words, so the loop stops after 15 accepted pairs.
                    found += 2;
                }
                index += 2;
            }

            // Injected words overwrite word1 of the leading pairs. The spin-again pack's first two
            // words go into pairs 0 and 1, then the other pack's into the next two pairs. This
            // needs enough pairs and at least two words in each pack.
            int posIndex = 0;
            if (!string.IsNullOrEmpty(packcodeSpinAgain))
            {
                DrawItServerObject.WordPacks.Pack pack = WordsManager.Instance.GetPack(packcodeSpinAgain);
                DrawingDataParse.WordPair wp1 = m_wordPairsThisLevel[posIndex];
                wp1.word1 = pack.constantNames[0];
                posIndex++;
                wp1 = m_wordPairsThisLevel[posIndex];
                wp1.word1 = pack.constantNames[1];
                posIndex++;
            }

            if (!string.IsNullOrEmpty(packcode))
            {
                DrawItServerObject.WordPacks.Pack pack = WordsManager.Instance.GetPack(packcode);
                DrawingDataParse.WordPair wp1 = m_wordPairsThisLevel[posIndex];
                wp1.word1 = pack.constantNames[0];
                posIndex++;
                wp1 = m_wordPairsThisLevel[posIndex];
                wp1.word1 = pack.constantNames[1];
                posIndex++;
            }

            // Cleared so the injected packs apply to one game only.
            SaveDataManager.SetString("MUST_INCLUDE_WORD_PACK_CODE", String.Empty);
            SaveDataManager.SetString("MUST_INCLUDE_WORD_PACK_CODE_SPIN_AGAIN", String.Empty);
        }
    }

    public DrawingDataParse.WordPair GetWordPair(int index)
    {
        // Wraps the index around the list. For a non-empty list of 15 pairs, index 17 becomes 2.
        while (index >= m_wordPairsThisLevel.Count)
        {
            Debug.Log("Index over word count");
            index -= m_wordPairsThisLevel.Count;
        }
        return m_wordPairsThisLevel[index];
    }

    /// <summary>
    /// The tutorial replaces the whole pair list with one pair, so GetWordPair wraps every index to
    /// it.
    /// </summary>
    public void LoadInterativeTutorialData(string word1, string word2)
    {
        if (m_wordPairsThisLevel == null)
        {
            m_wordPairsThisLevel = new List<WordPair>();
        }

        m_wordPairsThisLevel.Clear();
        m_wordPairsThisLevel.Add(new DrawingDataParse.WordPair(word1, word2));        
    }

    public void LoadDataForLevel()
    {
        if (m_data != null)
        {
            m_data.Clear();
        }

        GetWordPairsForThisGame();

        List<string> data = new List<string>();
        // Both words of each pair are requested, at most 30 names.
        for (int i = 0, found = WORD_PAIRS_FOR_GAME; i < found && i < m_wordPairsThisLevel.Count; i++)
        {
            data.Add(m_wordPairsThisLevel[i].word1);
            data.Add(m_wordPairsThisLevel[i].word2);
        }
        Load(data);
    }

    public void Convert()
    {
        ReadJsonWriteBinary();
    }

    /// <summary>
    /// Completion counters shared by every LoadSync coroutine started from Load.
    /// </summary>
    int m_loadCount;
    int m_loadNeeded;
    /// <summary>
    /// Each name starts its own load with no check for duplicates. An empty list starts no
    /// coroutine, so no load-finished event is sent.
    /// </summary>
    public void Load(List<string> fileNames)
    {
        m_loadCount = 0;
        m_loadNeeded = fileNames.Count;
        for (int i = 0; i < fileNames.Count; i++)
        {
            LoadFiles(fileNames[i], false);
        }
    }

    /// <summary>
    /// For each JSON file, the whole list is added to m_data. Only the first 40 recognized drawings
    /// are written with BinaryFormatter to Resources/BinData/&lt;name&gt;.txt. An error is logged
    /// when fewer than 40 exist.
    /// </summary>
    public void ReadJsonWriteBinary()
    {
        List<DataSet> drawingDataForTheRequestedObject = new List<DataSet>();
        string path = System.IO.Path.Combine(Application.dataPath, "JsonData/");
        DirectoryInfo dir = new System.IO.DirectoryInfo(path);
        FileInfo[] info = dir.GetFiles("*.json");

        foreach (FileInfo f in info)
        {
            path = System.IO.Path.Combine(Application.dataPath, "JsonData/");
            drawingDataForTheRequestedObject.Clear();
            if (File.Exists(path + f.Name))
            {
                string dataAsJson = File.ReadAllText(path + f.Name);
                drawingDataForTheRequestedObject = JsonConvert.DeserializeObject<List<DataSet>>(dataAsJson);
                m_data.Add(drawingDataForTheRequestedObject);
            }
            else
            {
                Debug.Log("File: " + f.Name + ".json wasnt found.");
                return;
            }

            List<DataSet> recognizedData = new List<DataSet>();

            int max = 40;
            foreach (DataSet data in drawingDataForTheRequestedObject)
            {
                if (max > 0 && data.recognized)
                {
                    recognizedData.Add(data);
                    max--;
                }
            }

            Debug.Log(f.Name + ": " + recognizedData.Count);
            if (recognizedData.Count < 40)
            {
                Debug.LogError(f.Name + ": " + recognizedData.Count);
            }

            // This is the actual data we want to put into our binary file so we are going to write below this line
            string fileName = f.Name.Remove(f.Name.Length - 5);
            path = System.IO.Path.Combine(Application.dataPath, "Resources/BinData/" + fileName + ".txt");
            FileStream fs = File.Create(path);

            BinaryFormatter bf = new BinaryFormatter();
            try
            {
                bf.Serialize(fs, recognizedData);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                Debug.LogError("Failed to serialize. Reason: " + e.Message);
            }
            finally
            {
                fs.Close();
            }
        }
    }

    System.Collections.IEnumerator LoadSync(string type)
    {
        List<DataSet> drawingDataForTheRequestedObject = new List<DataSet>();
        Stream stream = null;

        ResourceRequest request = Resources.LoadAsync<TextAsset>("BinData/" + type);

        // Yields one frame at a time until the asynchronous Resources load completes.
        while (!request.isDone)
        {
            yield return 0;
        }

        if (request.asset != null)
        {
            try
            {
                TextAsset asset = request.asset as TextAsset;
                stream = new MemoryStream(asset.bytes);
                BinaryFormatter bf = new BinaryFormatter();
                drawingDataForTheRequestedObject = bf.Deserialize(stream) as List<DataSet>;
                m_data.Add(drawingDataForTheRequestedObject);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
        }
        // The counter rises even when the asset is missing or fails to deserialize, so the
        // finished event still fires. That word then has no list in m_data.
        m_loadCount++;
        if(m_loadCount >= m_loadNeeded)
        {
            GameEvents.SendLoadFinished();
        }
    }

    /// <summary>
    /// With the check on, the load is skipped if any drawing already in m_data carries this word.
    /// </summary>
    public void LoadFiles(string type, bool checkAlreadyInFiles)
    {
        bool drawingForObjectExistAlready = false;
        if(checkAlreadyInFiles)
        {          
            //CHECK FILES ALREADY LOADED
            for (int i = 0; i < m_data.Count; i++)
            {
                if (!drawingForObjectExistAlready)
                {
                    for (int j = 0; j < m_data[i].Count; j++)
                    {
                        if (m_data[i][j].word == type)
                        {
                            drawingForObjectExistAlready = true;
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            drawingForObjectExistAlready = false;
        }
        if (!drawingForObjectExistAlready)
        {
            StartCoroutine(LoadSync(type));
        }
    }

    public DataSet GetData(ref AutoDrawingPlayer.PlayerConfig config)
    {
        WordPair wordPair = GetWordPair(config.currentWordIndex);
        string type = wordPair.word1;

        DrawItServerObject.DrawItGameSettings gameSettings = DrawItGameSettingsManager.Instance.GetGameSettings();

        if (!gameSettings.gameplay.singleWordOption)
        {
            // Range(0,101) with ints yields 0..100. Values 51..100 pick word2, which is 50 of 101
            // outcomes.
            type = (UnityEngine.Random.Range(0, 101) > 50) ? wordPair.word2 : wordPair.word1;
        }

        for (int i = 0; i < m_data.Count; i++)
        {
            // Each word's list is matched by its first drawing's word.
            if (m_data[i][0].word == type)
            {
                // One saved index serves every word. Example: a saved 4 with 40 drawings returns
                // drawing 5 and saves 5, while a saved 39 wraps to 0.
                int index = SaveDataManager.GetInt("CURRENT_WORD_INDEX", 0);
                index++;
                if (index >= m_data[i].Count)
                {
                    index = 0;
                }

                SaveDataManager.SetInt("CURRENT_WORD_INDEX", index);
                   
                return m_data[i][index];
            }
        }
        // When no loaded list matches the word, this falls back to the first drawing of the first
        // list.
        return m_data[0][0];
    }

    /// <summary>
    /// Cycles through the same word's drawings with the shared saved index. It returns null when
    /// the word has no loaded list, and ResetAndStartAgain then keeps its current drawing.
    /// </summary>
    public DataSet GetNewDrawingForWord(DataSet wordData)
    {
        for (int i = 0; i < m_data.Count; i++)
        {
            if (m_data[i][0].word == wordData.word)
            {
                int index = SaveDataManager.GetInt("CURRENT_WORD_INDEX", 0);
                index++;
                if (index >= m_data[i].Count)
                {
                    index = 0;
                }
                SaveDataManager.SetInt("CURRENT_WORD_INDEX", index);

                return m_data[i][index];
            }
        }
        return null;
    }
}
