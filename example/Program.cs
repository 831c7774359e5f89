using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Utils;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Does the engine's part: builds the scene, runs frames and plays the person at the device and
/// the model that guesses their drawings, printing what the person would see.
/// `convert` instead rebuilds Assets/Resources/BinData from Assets/JsonData.
/// </summary>
public static class Program
{
    private static string s_ribbon;
    private static OpponentManager s_opponents;
    private static int[] s_botScores = new int[3];

    public static void Main(string[] args)
    {
        Host.Reset();
        if (args.Length > 0 && args[0] == "convert")
        {
            new GameObject("Converter").AddComponent<DrawingDataParse>().Convert();
            return;
        }

        // The person's name, and the A/B server putting this device in the tutorial group with both halves.
        SaveDataManager.SetString("PLAYER_NAME", "You");
        SaveDataManager.SetInt("AB_GROUP", 0);
        GameEvents.CorrectGuess += () => Console.WriteLine("  verdict: right");
        GameEvents.IncorrectGuess += () => Console.WriteLine("  verdict: wrong");
        GameEvents.GameOver += () => Console.WriteLine("Time is up");
        GameObject root = Scene.Build();
        Run(0.5f);

        Console.WriteLine("> Play");
        Object.FindObjectOfType<StartScreen>().OnPlayPressed();
        Run(1.5f);
        Draw();
        for (int i = 0; i < 5; i++) Guess("cloud");
        InteractiveTutorialScreen tutorial = Object.FindObjectOfType<InteractiveTutorialScreen>();
        UnityEngine.UI.Text tutorialText = Scene.Get<UnityEngine.UI.Text>(tutorial, "m_tutorialText");
        Console.WriteLine("Tutorial: " + tutorialText.text);
        Console.WriteLine("> Clear");
        tutorial.OnClearPressed();
        Console.WriteLine("Tutorial: " + tutorialText.text);
        Draw();
        Guess(RibbonWord(1));
        Run(3.5f);
        Draw();
        Guess("cloud");
        Guess(RibbonWord(2));
        Run(10f, () => Object.FindObjectOfType<GameScreen>() != null);

        Run(1.5f);
        Draw();
        Guess("zebra");
        Guess(RibbonWord(1));
        Run(4f);
        Draw();
        Guess(RibbonWord(2));
        Run(3f);
        Console.WriteLine("> Skip");
        Object.FindObjectOfType<GameScreen>().OnSkipPressed();
        Run(4f);
        Console.WriteLine("> Clear");
        Object.FindObjectOfType<GameScreen>().OnClearPressed();
        Draw();
        Guess(RibbonWord(1));
        Run(70f, () => Object.FindObjectOfType<ResultsScreen>() != null);

        Run(3f);
        ResultsScreen results = Object.FindObjectOfType<ResultsScreen>();
        foreach (string place in new[] { "first", "second", "third", "forth" })
        {
            string[] row = new[] { "Name", "Points", "Coins", "Bonus" }.Select(part => Scene.Get<UnityEngine.UI.Text>(results, "m_" + place + "Place" + part).text).ToArray();
            Console.WriteLine("Results " + place + ": " + string.Join(" | ", row));
        }
        Console.WriteLine("Your earnings: " + results.m_playerEarnings.text);
        Console.WriteLine("Offer: " + (results.m_skipsOfferButtonObject.activeSelf ? results.m_skipRewardText.text : "double your coins"));
        Console.WriteLine("> Continue");
        results.OnContinuePressed();
        Console.WriteLine("Coins: " + BankManager.Instance.GetCurrencyBalance("coin") + ", skips: " + BankManager.Instance.GetCurrencyBalance("skip"));
        Run(0.5f);

        Console.WriteLine("> Play");
        Object.FindObjectOfType<StartScreen>().OnPlayPressed();
        Run(2f);

        Console.WriteLine("> Debug menu");
        root.transform.Find("DebugMenu").gameObject.SetActive(true);
        Run(0.1f);
        foreach (EllavioDebugPage page in Object.FindObjectOfType<DrawItDebug>().m_pages)
        {
            Console.WriteLine("Debug page " + page.m_title + ": " + string.Join("; ", page.m_lines));
        }

        List<DataSet> apples = JsonConvert.DeserializeObject<List<DataSet>>(File.ReadAllText(Path.Combine(Application.dataPath, "JsonData/apple.json")));
        string sketch = JsonConvert.SerializeObject(apples[0].drawing.Select(stroke => stroke.Take(2)));
        Object.FindObjectOfType<DrawStringData>().DrawString(sketch);
        Transform drawing = root.transform.Find("Sketch").GetChild(0);
        int points = Enumerable.Range(0, drawing.childCount).Sum(i => drawing.GetChild(i).GetComponent<LineRenderer>().positionCount);
        Console.WriteLine("Sketch drawn: " + drawing.childCount + " strokes, " + points + " points");
    }

    private static string RibbonWord(int index)
    {
        Ribbon ribbon = Object.FindObjectOfType<Ribbon>();
        return (index == 1 ? ribbon.m_word1Text : ribbon.m_word2Text).text.ToLower();
    }

    private static void Draw()
    {
        Console.WriteLine("> Draw a stroke");
        Host.SetMouse(true, new Vector3(400, 900, 0));
        Run(0.3f);
        Host.SetMouse(true, new Vector3(600, 1100, 0));
        Run(0.3f);
        Host.SetMouse(false, new Vector3(600, 1100, 0));
        Run(0.1f);
    }

    // The model's answer: a JSON list of labels and their probabilities.
    private static void Guess(string word)
    {
        Console.WriteLine("Model guesses: " + word);
        GameEvents.SendDrawGuessEvent("[{\"name\":\"" + word + "\",\"prob\":0.8},{\"name\":\"circle\",\"prob\":0.1}]");
        Run(0.1f);
    }

    private static void Run(float seconds, Func<bool> until = null)
    {
        for (float t = 0f; t < seconds && (until == null || !until()); t += 1f / 30f)
        {
            Host.Step(1f / 30f);
            Watch();
        }
    }

    private static void Watch()
    {
        Ribbon ribbon = Object.FindObjectOfType<Ribbon>();
        string words = ribbon == null || ribbon.m_word1Text.text == null ? null : ribbon.m_word1Text.text + " | " + ribbon.m_word2Text.text;
        if (words != null && words != s_ribbon) Console.WriteLine("Ribbon: " + words);
        s_ribbon = words;

        OpponentManager opponents = Object.FindObjectOfType<OpponentManager>();
        if (opponents != s_opponents) s_botScores = new int[3];
        s_opponents = opponents;
        if (opponents == null) return;
        string[] names = { GameScores.ai1Name, GameScores.ai2Name, GameScores.ai3Name };
        for (int i = 0; i < 3; i++)
        {
            int score = opponents.m_players[i].GetComponent<ScoreCounter>().GetScore();
            if (score > s_botScores[i]) Console.WriteLine(names[i] + " finished a sketch (" + score + ")");
            s_botScores[i] = score;
        }
    }
}
