/*
 * Picks difficulty for the AI opponents and ranks the player at game over. A rolling queue of the
 * player's past scores, stored as JSON in save data, is averaged and used as an index into the
 * configured AI controls. When the screen starts, each AutoDrawingPlayer receives one control and
 * a random character weighted by rarity. At game over the four scores are sorted, and the player's
 * place adjusts their score through ResultsScreen.GetScore. Raising PlayerScoreGiven then feeds
 * that score back into the queue through LevelComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Analytics;
using Core.Utils;
using DrawItServerObject;
using EvrarioObjects;
using Evrario.Market;
using UnityEngine;
using UnityEngine.Analytics;
using Object = UnityEngine.Object;

public class OpponentManager : BaseBehaviour {
    /// <summary>
    /// Wraps the list in a class because JsonUtility serializes objects, not bare lists, at the top
    /// level.
    /// </summary>
    private class SaveData {
        public List<int> m_scoreQueue;
    }

    private const int NUMBER_OF_OPPONENTS = 3;

    private SaveData m_saveData;
    public List<AutoDrawingPlayer> m_players;

    protected override void Awake() {
        // Starting with an empty list means a missing or empty save leaves the queue empty, and
        // GetAveragedScore then falls back to the default queue.
        m_saveData = new SaveData() {
            m_scoreQueue = new List<int>()
        };
        LoadScoreQueue();
        GameEvents.PlayerScoreGiven += HandlePlayerScoreGiven;
        GameEvents.GameOver += GameEvents_GameOver;
    }

    private void HandlePlayerScoreGiven(int score)
	{
        LevelComplete(score);
    }

    protected override void OnDestroy() {
        GameEvents.PlayerScoreGiven -= HandlePlayerScoreGiven;
        GameEvents.GameOver -= GameEvents_GameOver;
    }

    protected override void Start() {
        GameStarted();
    }

    private void LoadScoreQueue() {
        string scoreQueueJson = SaveDataManager.GetString("SCORE_QUEUE", string.Empty);
        if (string.IsNullOrEmpty(scoreQueueJson) == false) {
            // Overwrites the fields of the existing object in place rather than creating a new
            // one.
            JsonUtility.FromJsonOverwrite(scoreQueueJson, m_saveData);
        }
    }

    private void SaveScoreQueue() {
        string scoreQueueJson = JsonUtility.ToJson(m_saveData);
        SaveDataManager.SetString("SCORE_QUEUE", scoreQueueJson);
    }

    public void LevelComplete(int score) {
        // Clamps the score, then evicts the oldest entry when the queue is full. With length 5,
        // max 10 and queue [3,4,5,6,7], a score of 20 becomes 10 and the queue becomes
        // [4,5,6,7,10].
        int clampedScore = Mathf.Clamp(score, GetMinScoreToAddToQueue(), GetMaxScoreToAddToQueue());
        if (m_saveData.m_scoreQueue.Count >= GetQueueSize()) {
            m_saveData.m_scoreQueue.RemoveAt(0);
        }
        m_saveData.m_scoreQueue.Add(clampedScore);
        SaveScoreQueue();
    }

    /// <summary>
    /// Static and independent of any instance: each call reads the saved queue again into a fresh
    /// object.
    /// </summary>
    public static float GetAverageScoreForDebug() {
        SaveData rawData = new SaveData {
            m_scoreQueue = new List<int>()
        };

        string scoreQueueJson = SaveDataManager.GetString("SCORE_QUEUE", string.Empty);
        if (string.IsNullOrEmpty(scoreQueueJson) == false) {
            JsonUtility.FromJsonOverwrite(scoreQueueJson, rawData);
        }

        float queueSum = rawData.m_scoreQueue.Sum();
        float queueSize = rawData.m_scoreQueue.Count;
        float averageScore = queueSum / queueSize;
        return averageScore;
    }

    private float GetAveragedScore() {
        if (m_saveData.m_scoreQueue.Count > 0) {
            float queueSum = m_saveData.m_scoreQueue.Sum();
            float queueSize = m_saveData.m_scoreQueue.Count;
            float averageScore = queueSum / queueSize;
            return averageScore;
        } else {
            // With no history, the configured default queue is averaged instead; [2,4,6] gives 4.
            int[] defaultQueue = GetDefaultScoreQueue();
            float averageScore = defaultQueue.Sum();
            averageScore /= defaultQueue.Length;
            return averageScore;
        }
    }

    private int GetQueueSize() {
        DrawItGameSettings gameSettings = GetSettings();

        return gameSettings.aiSettings.scoreQueueLength;
    }

    private List<DrawItGameSettings.AISettings.AIControl> GetAIForLevel() {
        List<DrawItGameSettings.AISettings.AIControl> controls = new List<DrawItGameSettings.AISettings.AIControl>();

        // The rounded average is used directly as an index into aIControls. With average 5,
        // spreads of 2 and 1, and ten controls, the normal window is indices 3 to 6; an average of
        // 12 would clamp both ends to 9.
        int avgScore = Mathf.RoundToInt(GetAveragedScore());
        int totalAiRange = GetAISettingLength();

        int minPointAiIndex = Mathf.Clamp(avgScore - GetMinSpreadForAI(), 0, totalAiRange - 1);
        int maxPointAiIndex = Mathf.Clamp(avgScore + GetMaxSpreadForAI(), 0, totalAiRange - 1);

        int minChanceOfWorseAI     = GetRandomChanceOfWorseAI();
        int minChanceOfBetterAI    = GetRandomChanceOfBetterAI();
        int randomChance;

        // The worse and better chances apply only once the saved games-played count reaches the
        // configured minimum; before that, every opponent comes from the window.
        var gamesPlayed      = SaveDataManager.GetInt("GAMES_PLAYED", 0);
        var enoughGamesPassed = gamesPlayed >= NumberOfGamesNeededForRandomChance();

        for ( int i = 0; i < NUMBER_OF_OPPONENTS; i++ ) {
            // Range on ints excludes the upper bound, so rolls run from 0 to 100. With
            // chanceOfWorseAI at 20, rolls 0 to 19 pick from index 0 up to the window's low end.
            randomChance = UnityEngine.Random.Range(0, 101);
            if (randomChance < minChanceOfWorseAI && enoughGamesPassed)
            {
                controls.Add(GetRandomControl(0, minPointAiIndex));
            }
            else
            {
                // A second, independent roll decides on a better opponent, drawn from the window's
                // high end up to the last control.
                randomChance = UnityEngine.Random.Range(0, 101);
                if (randomChance < minChanceOfBetterAI && enoughGamesPassed)
                {
                    // totalAiRange is one past the last index; GetRandomControl clamps it to the
                    // last index.
                    controls.Add(GetRandomControl(maxPointAiIndex, totalAiRange));
                }
                else
                {
                    controls.Add(GetRandomControl(minPointAiIndex, maxPointAiIndex));
                }
            }
        }

        return controls;
    }

    private void GameStarted() {
        List<DrawItGameSettings.AISettings.AIControl> controls = GetAIForLevel();
        int controlIndex = 0;
        // controls holds exactly NUMBER_OF_OPPONENTS entries, so m_players must not hold more than
        // that.
        foreach (AutoDrawingPlayer player in m_players) {
            player.StartDrawing(controls[controlIndex]);
            controlIndex++;
        }
        SetAIRandomCharacters();
    }

    private class AIRandomCharactorSelection {
        public float weight;
        public InventoryItem inventoryItem;

        public AIRandomCharactorSelection(float _weight, InventoryItem _item) {
            weight = _weight;
            inventoryItem = _item;
        }
    }

    private static int SortAIRandomCharacters(AIRandomCharactorSelection p1, AIRandomCharactorSelection p2) {
        return p1.weight.CompareTo(p2.weight);
    }

    /// <summary>
    /// Each character's sort key is its rarity weight times a random value in [0,1]. Sorting
    /// ascending and taking the first entries favours small products: with weights 10 and 1 and
    /// random values 0.5 and 0.3, the keys are 5 and 0.3, which puts the weight-1 item first. Each
    /// item appears once, so players get distinct characters, and the category must hold at least
    /// m_players.Count items.
    /// </summary>
    private void SetAIRandomCharacters() {
        var usableCharacters = new List<AIRandomCharactorSelection>();
        List<InventoryItem> items = InventoryItemManager.Instance.GetInventoryItemsByCategory("characters");
        foreach(InventoryItem item in items) {
            ItemRarity rarity = InventoryItemManager.Instance.GetInventoryItemRarietyWithID(item.itemRarityID);
            usableCharacters.Add(new AIRandomCharactorSelection((rarity.weight * UnityEngine.Random.value), item));
        }

        usableCharacters.Sort(delegate (AIRandomCharactorSelection p1, AIRandomCharactorSelection p2) {
            return SortAIRandomCharacters(p1, p2);
        });

        for (int i = 0; i < m_players.Count; i++) {
            AIRandomCharactorSelection item = usableCharacters[i];
            AutoDrawingPlayer player       = m_players[i];
            player.SetCharacter(InventoryItemThemeManager.Instance.GetItemInformation(item.inventoryItem.clientID) as CharacterThemeAccessor);
        }

    }

    private void GameEvents_GameOver() {
        foreach(AutoDrawingPlayer player in m_players) {
            player.StopDrawing();
        }

        int playerScore = GameScores.playerScore;

        List<ResultsScreen.ScoreCont> scores = new List<ResultsScreen.ScoreCont> {
                new ResultsScreen.ScoreCont(GameScores.playerScore, SaveDataManager.GetString("PLAYER_NAME", string.Empty), true, 1),
                new ResultsScreen.ScoreCont(GameScores.ai1Score, GameScores.ai1Name, false, 2),
                new ResultsScreen.ScoreCont(GameScores.ai2Score, GameScores.ai2Name, false, 3),
                new ResultsScreen.ScoreCont(GameScores.ai3Score, GameScores.ai3Name, false, 4)
        };

        DrawItGameSettings gameSettings = DrawItGameSettingsManager.Instance.GetGameSettings();

        // Tie mode 0 uses SortByScoreLoseTie, 1 uses SortByScoreWinTie, and any other value uses
        // SortByScoreRandomTie; each sorts all four entries before the player is located.
        if (gameSettings.levelCompleteSettings.playerPositionInTieMode == 0) {
            scores.Sort(ResultsScreen.SortByScoreLoseTie);
        } else if (gameSettings.levelCompleteSettings.playerPositionInTieMode == 1) {
            scores.Sort(ResultsScreen.SortByScoreWinTie);
        } else {
            scores.Sort(ResultsScreen.SortByScoreRandomTie);
        }

        int playerPos = 0;
        for (int i = 0; i < scores.Count; i++) {
            if (scores[i].isPlayer) {
                playerPos = i;
                break;
            }
        }

        // Converts the zero-based index to a one-based place, so index 0 becomes position 1.
        playerPos++;

        playerScore = ResultsScreen.GetScore(playerPos, playerScore);

        // Raising this event loops back into LevelComplete, so every game's position-adjusted
        // score enters the queue.
        GameEvents.SendPlayerScoreGiven(playerScore);
    }

    private int[] GetDefaultScoreQueue() {
        DrawItGameSettings gameSettings = GetSettings();

        return gameSettings.aiSettings.defaultScoreQueue;
    }

    private int GetMinSpreadForAI() {
        DrawItGameSettings gameSettings = GetSettings();

        return gameSettings.aiSettings.minSpreadForAI;
    }

    private int GetMaxSpreadForAI() {
        DrawItGameSettings gameSettings = GetSettings();

        return gameSettings.aiSettings.maxSpreadForAI;
    }

    private int GetMinScoreToAddToQueue() {
        DrawItGameSettings gameSettings = GetSettings();

        return gameSettings.aiSettings.minScoreForQueue;
    }

    private int GetMaxScoreToAddToQueue() {
        DrawItGameSettings gameSettings = GetSettings();

        return gameSettings.aiSettings.maxScoreForQueue;
    }

    private int GetScoreQueueLength() {
        DrawItGameSettings gameSettings = GetSettings();

        return gameSettings.aiSettings.scoreQueueLength;
    }

    private int NumberOfGamesNeededForRandomChance() {
        DrawItGameSettings gameSettings = GetSettings();

        return gameSettings.aiSettings.aiRandomChance.minNumberOfGames;
    }

    private int GetRandomChanceOfWorseAI() {
        DrawItGameSettings gameSettings = GetSettings();

        return gameSettings.aiSettings.aiRandomChance.chanceOfWorseAI;
    }

    private int GetRandomChanceOfBetterAI() {
        DrawItGameSettings gameSettings = GetSettings();

        return gameSettings.aiSettings.aiRandomChance.chanceOfBetterAI;
    }

    private int GetAISettingLength() {
        DrawItGameSettings gameSettings = GetSettings();

        return gameSettings.aiSettings.aIControls.Length;
    }

    private List<DrawItGameSettings.AISettings.AIControl> GetAIControls( int min, int max) {
        DrawItGameSettings gameSettings = GetSettings();

        var settings = new List<DrawItGameSettings.AISettings.AIControl>();
        for (int i = min; i <= max; i++) {
            settings.Add(gameSettings.aiSettings.aIControls[i]);
        }
        return settings;
    }

    private DrawItGameSettings.AISettings.AIControl GetRandomControl(int min, int max) {
        // Random.Range on ints excludes its upper bound, so max+1 makes max inclusive after
        // clamping to the last index: (7, 10) with ten controls picks 7, 8 or 9.
        max = Mathf.Clamp(max, 0, GetAISettingLength() - 1);
        DrawItGameSettings gameSettings = GetSettings();
        var randomIndex = UnityEngine.Random.Range(min, max+1);
        return gameSettings.aiSettings.aIControls[randomIndex];
    }

    /// <summary>
    /// Fetches the settings afresh on every call, so each getter reads the manager's current
    /// settings.
    /// </summary>
    private DrawItGameSettings GetSettings() {
        return DrawItGameSettingsManager.Instance.GetGameSettings();
    }
}
