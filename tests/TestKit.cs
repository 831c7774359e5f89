using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utils;
using DrawItServerObject;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine, fresh save data and a seeded random, and builds the
/// example's scene.
/// </summary>
public abstract class GameTest
{
    protected GameObject m_root;

    protected GameTest()
    {
        Host.Reset();
        Application.dataPath = null;
        UnityEngine.Random.InitState(1);
        SaveDataManager.SetString("PLAYER_NAME", "You");
        GameScores.playerScore = GameScores.ai1Score = GameScores.ai2Score = GameScores.ai3Score = 0;
    }

    protected static DrawItGameSettings Settings { get { return DrawItGameSettingsManager.Instance.GetGameSettings(); } }

    /// <summary>Steps frames until the condition holds; false if it never did within the time.</summary>
    protected static bool RunUntil(Func<bool> condition, float maxSeconds)
    {
        for (float t = 0f; t < maxSeconds && !condition(); t += 1f / 30f) Host.Step(1f / 30f);
        return condition();
    }

    protected static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

    protected void Open(bool completedFtue = true)
    {
        SaveDataManager.SetBool("COMPLETED_FTUE", completedFtue);
        m_root = Scene.Build();
        Host.Step(0.1f);
    }

    /// <summary>Opens the tutorial of an A/B group (0 both halves, 1 first, 2 second) and runs its ribbon in.</summary>
    protected void OpenTutorial(int group)
    {
        SaveDataManager.SetInt("AB_GROUP", group);
        Open(false);
        Find<StartScreen>().OnPlayPressed();
        Host.Run(1.1f);
    }

    /// <summary>Presses Play and runs until the round's ribbon has come in and the game started.</summary>
    protected void PlayRound()
    {
        if (m_root == null) Open();
        Find<StartScreen>().OnPlayPressed();
        Assert.True(RunUntil(() => Find<GameScreen>() != null, 5f));
        Host.Run(1.1f);
    }

    protected static void Results()
    {
        DrawItScreenManager.ReplaceAllScreens(DrawItScreenManager.Screen.RESULTS_SCREEN);
        Host.Step(0.1f);
    }

    /// <summary>Loads a level's drawings; the number of sets loaded each time LoadFinished came.</summary>
    protected static List<int> LoadLevel()
    {
        DrawingDataParse parse = DrawingDataParse.Instance;
        List<int> loadedWhenFinished = new List<int>();
        Action handler = () => loadedWhenFinished.Add(parse.m_data.Count);
        GameEvents.LoadFinished += handler;
        parse.LoadDataForLevel();
        Host.Run(0.5f);
        GameEvents.LoadFinished -= handler;
        return loadedWhenFinished;
    }

    protected static DrawingDataParse.WordPair Pair()
    {
        return Scene.Get<DrawingDataParse.WordPair>(Find<Ribbon>(), "m_currentWordPair");
    }

    protected static void Guess(string word)
    {
        GameEvents.SendDrawGuessEvent("[{\"name\":\"" + word + "\",\"prob\":0.9},{\"name\":\"circle\",\"prob\":0.05}]");
    }

    protected static void Stroke()
    {
        Host.SetMouse(true, new Vector3(100, 200, 0));
        Host.Run(0.2f);
        Host.SetMouse(false, new Vector3(100, 200, 0));
        Host.Run(0.1f);
    }

    protected static int Balance(string currency) { return BankManager.Instance.GetCurrencyBalance(currency); }

    /// <summary>Counts the verdicts the ribbon gives from now on.</summary>
    protected static Func<(int right, int wrong)> Verdicts()
    {
        int right = 0, wrong = 0;
        GameEvents.CorrectGuess += () => right++;
        GameEvents.IncorrectGuess += () => wrong++;
        return () => (right, wrong);
    }

    protected static void SetControls(float clear, float skip)
    {
        foreach (DrawItGameSettings.AISettings.AIControl control in Settings.aiSettings.aIControls)
        {
            control.percentageToClear = clear;
            control.percentageToSkip = skip;
        }
    }

    protected static List<AutoDrawingPlayer.PlayerConfig> BotConfigs()
    {
        return Find<OpponentManager>().m_players.Select(p => Scene.Get<AutoDrawingPlayer.PlayerConfig>(p, "m_playerConfig")).ToList();
    }
}
