/*
 * Xunit tests that each drive one part of the drawing game through the scene GameTest builds. Most
 * tests open the scene with Open or PlayRound, push input through the static GameEvents, the mouse
 * or screen buttons, step time with Host.Run or Host.Step, then assert on save data, scores,
 * balances or scene objects. The base constructor resets the engine, save data, random seed and
 * scores before each test. Test parallelization is disabled because the tests share static state,
 * and every event handler a test adds directly is removed again before its asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Core.Utils;
using Evrario;
using TensorFlow;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job of the game, through its own code as the scene joins it.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void GameManagerLoadsTheModelHandsOverTheTutorialGroupsAndSaysTheLikeliestGuess()
    {
        Open();
        Assert.EndsWith("classes.txt", TensorModel.LabelsPath);
        // The A/B group chosen at start must be one of the tutorial groups.
        Assert.Contains(ClientAB.Instance.GetCurrentGroup(), FTUEAB.GROUPS);
        List<string> said = new List<string>();
        GameEvents.RobotSays += said.Add;
        // Van at 0.7 is likelier than cat at 0.2, so the robot is expected to say only van, under
        // its renamed label truck.
        GameEvents.SendDrawGuessEvent("[{\"name\":\"cat\",\"prob\":0.2},{\"name\":\"van\",\"prob\":0.7}]");
        GameEvents.RobotSays -= said.Add;
        Assert.Equal(new[] { "truck" }, said);
    }

    [Fact]
    public void GuessesAreParsedAndTheModelsLabelsRenamed()
    {
        List<string> names = null;
        Action<List<DrawingGuess>> handler = guesses => names = guesses.Select(g => g.name).ToList();
        GameEvents.DrawGuess += handler;
        // Only the first entry has a prob. Renames are checked by position: van and pickup truck
        // both become truck, and apple passes through unchanged.
        GameEvents.SendDrawGuessEvent("[{\"name\":\"birthday cake\",\"prob\":0.1},{\"name\":\"face\"},{\"name\":\"coffee cup\"},{\"name\":\"hurricane\"},{\"name\":\"van\"},{\"name\":\"pickup truck\"},{\"name\":\"apple\"}]");
        GameEvents.DrawGuess -= handler;
        Assert.Equal(new[] { "cake", "smiley face", "cup", "tornado", "truck", "truck", "apple" }, names);
    }

    [Fact]
    public void LoadDataForLevelChoosesThirtyFreeWordsAndFinishesOnceAfterTheLastLoad()
    {
        Open();
        DrawingDataParse parse = DrawingDataParse.Instance;
        // LoadLevel records the data count each time LoadFinished fires, so a single entry of 30
        // means it fired once, after all 30 sets had loaded.
        List<int> loadedWhenFinished = LoadLevel();

        // Fifteen word pairs give 30 words, and all of them must differ and belong to the everyday
        // pack's constant names.
        List<string> words = Enumerable.Range(0, 15).SelectMany(i => new[] { parse.GetWordPair(i).word1, parse.GetWordPair(i).word2 }).ToList();
        Assert.Equal(30, words.Distinct().Count());
        Assert.Empty(words.Except(WordsManager.Instance.GetPack("pack_everyday").constantNames));
        Assert.Equal(new[] { 30 }, loadedWhenFinished);

        // Word index 4 selects the fifth pair, so the returned drawing must be for one of that
        // pair's two words.
        AutoDrawingPlayer.PlayerConfig config = new AutoDrawingPlayer.PlayerConfig { currentWordIndex = 4 };
        DataSet drawing = parse.GetData(ref config);
        Assert.Contains(drawing.word, new[] { parse.GetWordPair(4).word1, parse.GetWordPair(4).word2 });
        Assert.NotEmpty(drawing.drawing);
    }

    [Fact]
    public void ConvertRebuildsBinDataFromTheFirstRecognizedDrawings()
    {
        // Convert writes into a temporary assets folder so the committed BinData stays as it is.
        // Apple.json is copied from the committed folder before dataPath is switched.
        string assets = Directory.CreateTempSubdirectory().FullName;
        string committed = Application.dataPath;
        Directory.CreateDirectory(Path.Combine(assets, "Resources/BinData"));
        Directory.CreateDirectory(Path.Combine(assets, "JsonData"));
        File.Copy(Path.Combine(committed, "JsonData/apple.json"), Path.Combine(assets, "JsonData/apple.json"));
        string stroke = "[[[0,9],[0,9],[0,90]]]";
        // Writes 45 kite records with key ids 0 to 44, all recognized except id 1.
        File.WriteAllText(Path.Combine(assets, "JsonData/kite.json"), "[" + string.Join(",", Enumerable.Range(0, 45).Select(i =>
            "{\"word\":\"kite\",\"recognized\":" + (i != 1 ? "true" : "false") + ",\"key_id\":\"" + i + "\",\"drawing\":" + stroke + "}")) + "]");
        Application.dataPath = assets;

        new GameObject("Parse").AddComponent<DrawingDataParse>().Convert();

        List<DataSet> kites = Read(Path.Combine(assets, "Resources/BinData/kite.txt"));
        // Unrecognized records are dropped and only the first 40 recognized ones are kept. That
        // means ids 0 and 2 to 40, which is 40 sets.
        Assert.Equal(Enumerable.Range(0, 41).Where(i => i != 1).Select(i => i.ToString()), kites.Select(k => k.key_id));
        // Rebuilding apple from the same json must give the same key ids, in the same order, as
        // the committed file.
        Assert.Equal(Read(Path.Combine(committed, "Resources/BinData/apple.txt")).Select(d => d.key_id), Read(Path.Combine(assets, "Resources/BinData/apple.txt")).Select(d => d.key_id));
    }

    /// <summary>
    /// Reads a BinData file as the BinaryFormatter-serialized list of DataSet that Convert writes.
    /// </summary>
    private static List<DataSet> Read(string path)
    {
        using (FileStream stream = File.OpenRead(path))
        {
            return (List<DataSet>)new BinaryFormatter().Deserialize(stream);
        }
    }

    [Fact]
    public void LevelUpRaisesTheCurrentLevel()
    {
        Open();
        // Two LevelUp calls on a fresh save reach level 2, so the level starts at 0.
        DrawingDataParse.Instance.LevelUp();
        DrawingDataParse.Instance.LevelUp();
        Assert.Equal(2, DrawingDataParse.Instance.GetCurrentLevel());
    }

    [Fact]
    public void TheRibbonJudgesAGuessAndTheRightOneScoresAndChangesTheWords()
    {
        PlayRound();
        Func<(int, int)> verdicts = Verdicts();
        DrawingDataParse.WordPair pair = Pair();
        // The three guesses are expected to give one right and one wrong verdict between them, and
        // word1 is the right one.
        Guess("circle");
        Guess(pair.word2);
        Guess(pair.word1);
        Assert.Equal((1, 1), verdicts());
        Assert.Equal(1, GameScores.playerScore);
        // After 1.1 seconds the ribbon holds a new pair, and that pair's first word scores a
        // second right verdict.
        Host.Run(1.1f);
        Assert.NotSame(pair, Pair());
        Guess(Pair().word1);
        Assert.Equal((2, 1), verdicts());
    }

    [Fact]
    public void TheTimerEndsTheGameAfterTheSetDuration()
    {
        Open();
        // With a duration of 10000, GameOver has not fired 8.5 seconds after the round starts, but
        // has fired exactly once 2 seconds later.
        Settings.gameplay.gameDuration = 10000;
        int over = 0;
        GameEvents.GameOverDelegate handler = () => over++;
        GameEvents.GameOver += handler;
        PlayRound();
        Host.Run(8.5f);
        Assert.Equal(0, over);
        Host.Run(2f);
        GameEvents.GameOver -= handler;
        Assert.Equal(1, over);
    }

    [Fact]
    public void TheBotsDrawTheirSketchesAndScore()
    {
        Open();
        // Setting both chances to 0 keeps the bots from clearing or skipping, so their strokes
        // stay in place to be checked.
        SetControls(0, 0);
        PlayRound();
        Host.Run(2f);
        foreach (AutoDrawingPlayer bot in Find<OpponentManager>().m_players)
        {
            // Each bot draws into its own DrawArea/Strokes child. After 2 seconds each bot needs
            // at least one line with two or more points.
            Transform strokes = bot.transform.Find("DrawArea").Find("Strokes");
            Assert.True(strokes.childCount > 0);
            Assert.True(strokes.GetChild(0).GetComponent<LineRenderer>().positionCount >= 2);
        }
        Host.Run(20f);
        Assert.All(Find<OpponentManager>().m_players, bot => Assert.True(bot.GetComponent<ScoreCounter>().GetScore() >= 2));
    }

    [Fact]
    public void AtGameOverTheBotsScoresAreStoredAndThePlayersScoreQueued()
    {
        Open();
        // A 20000 game ends within the 25 seconds RunUntil waits for the results screen.
        Settings.gameplay.gameDuration = 20000;
        SetControls(0, 0);
        PlayRound();
        Guess(Pair().word1);
        List<int> bots = null;
        // Takes the bot scores at the moment GameOver fires, to compare with the values stored in
        // GameScores.
        GameEvents.GameOverDelegate handler = () => bots = Find<OpponentManager>().m_players.Select(p => p.GetComponent<ScoreCounter>().GetScore()).ToList();
        GameEvents.GameOver += handler;
        Assert.True(RunUntil(() => Find<ResultsScreen>() != null, 25f));
        GameEvents.GameOver -= handler;
        Assert.Equal(bots, new[] { GameScores.ai1Score, GameScores.ai2Score, GameScores.ai3Score });
        Assert.True(bots.Sum() > 0);
        Assert.Equal(ResultsScreen.GetScore(1 + bots.Count(score => score > 1), 1), OpponentManager.GetAverageScoreForDebug());
    }

    [Fact]
    public void TheResultsScreenRanksTheFourPaysCoinsAndXPAndReturnsToStart()
    {
        Open();
        // The player has 5 and the bots have 7, 3 and 5. That ranks Ana first, You second, Cy
        // third and Bo last, so the tie at 5 goes to the player.
        GameScores.playerScore = 5;
        (GameScores.ai1Score, GameScores.ai2Score, GameScores.ai3Score) = (7, 3, 5);
        (GameScores.ai1Name, GameScores.ai2Name, GameScores.ai3Name) = ("Ana", "Bo", "Cy");
        Results();
        ResultsScreen results = Find<ResultsScreen>();
        Assert.Equal(new[] { "Ana", "You", "Cy", "Bo" }, new[] { "first", "second", "third", "forth" }.Select(p => Scene.Get<Text>(results, "m_" + p + "PlaceName").text));
        Assert.Equal("7", results.m_firstPlaceCoins.text);
        Assert.Equal("5", results.m_playerEarnings.text);
        // Opening the results screen counts the game played at once, while the 50 XP is only saved
        // after the 2.5-second run.
        Assert.Equal(1, SaveDataManager.GetInt("GAMES_PLAYED", 0));
        Host.Run(2.5f);
        Assert.Equal(50, SaveDataManager.GetInt("XP_TOTAL", 0));
        Assert.True(results.m_continueButtonText.enabled);
        results.OnContinuePressed();
        Host.Step(0.1f);
        // The 105 coins include the 5 shown as the player's earnings.
        Assert.Equal(105, Balance("coin"));
        Assert.NotNull(Find<StartScreen>());
    }

    [Fact]
    public void TheTutorialRunsBothHalvesThenStartsTheGame()
    {
        OpenTutorial(0);
        Text text = Scene.Get<Text>(Find<InteractiveTutorialScreen>(), "m_tutorialText");
        // One stroke brings up the first hint, and guessing apple answers the first half.
        Stroke();
        Assert.Equal("The game will guess what you draw.", text.text);
        Guess("apple");
        Assert.Equal("Right! Score points to win.", text.text);
        Host.Run(3.1f);
        // The second half's pair is smiley face and sock. Guessing face counts as right because
        // face is renamed to smiley face.
        Assert.Equal(("smiley face", "sock"), (Pair().word1, Pair().word2));
        Stroke();
        Guess("face");
        Assert.Equal("Perfect!", text.text);
        // Finishing the tutorial opens the game screen within 5 seconds and saves COMPLETED_FTUE.
        Assert.True(RunUntil(() => Find<GameScreen>() != null, 5f));
        Assert.True(SaveDataManager.GetBool("COMPLETED_FTUE"));
    }

    [Fact]
    public void ThePencilShowsWhileAStrokeIsDrawnFollowsThePointerAndHidesOnARightGuess()
    {
        PlayRound();
        DrawingPencil pencil = Find<DrawingPencil>();
        // Pressing at (120, 340) shows the pencil and moves it to that point, and releasing hides
        // it.
        Host.SetMouse(true, new Vector3(120, 340, 0));
        Host.Run(0.1f);
        Assert.True(pencil.m_visuals.activeSelf);
        Assert.Equal((120f, 340f), (pencil.transform.position.x, pencil.transform.position.y));
        Host.SetMouse(false, new Vector3(120, 340, 0));
        Host.Run(0.1f);
        Assert.False(pencil.m_visuals.activeSelf);
        Host.SetMouse(true, new Vector3(200, 340, 0));
        Host.Run(0.1f);
        Assert.True(pencil.m_visuals.activeSelf);
        // A right guess hides the pencil even while the mouse is still held down.
        Guess(Pair().word1);
        Assert.False(pencil.m_visuals.activeSelf);
    }

    [Fact]
    public void TheSkipButtonSpendsASkipAndTheKangarooChangesTheWords()
    {
        PlayRound();
        DrawingDataParse.WordPair pair = Pair();
        // The skip leaves a balance of 2 and raises the static analytics counter to 1.
        Find<GameScreen>().OnSkipPressed();
        Assert.Equal(2, Balance("skip"));
        Assert.Equal(1, GameScreen.ANALYTICS_SKIPS_USED);
        // The pair is unchanged 1.05 seconds after the skip and replaced by 2.1 seconds.
        Host.Run(1.05f);
        Assert.Same(pair, Pair());
        Host.Run(1.05f);
        Assert.NotSame(pair, Pair());
    }

    [Fact]
    public void DrawStringDataDrawsEachStrokeAsALine()
    {
        Open();
        // Each stroke lists its x values, then its y values. The first stroke's last point (200,
        // 100) is expected at (2, 1), so coordinates are scaled by 1/100.
        Find<DrawStringData>().DrawString("[[[0,100,200],[0,50,100]],[[10,20],[30,40]]]");
        // The drawing is the first child of Sketch and holds one line per stroke.
        Transform drawing = m_root.transform.Find("Sketch").GetChild(0);
        Assert.Equal(2, drawing.childCount);
        LineRenderer first = drawing.GetChild(0).GetComponent<LineRenderer>();
        Assert.Equal(3, first.positionCount);
        Assert.Equal((2f, 1f), (first.GetPosition(2).x, first.GetPosition(2).y));
    }

    [Fact]
    public void TheDebugPagesShowTheScoreQueueTheLevelAndTheOwnedWords()
    {
        Open();
        // A queue of 2 and 4 averages 3, and one LevelUp on a fresh save gives level 1.
        SaveDataManager.SetString("SCORE_QUEUE", "{\"m_scoreQueue\":[2,4]}");
        DrawingDataParse.Instance.LevelUp();
        // Activating the debug menu and stepping one frame fills its pages.
        m_root.transform.Find("DebugMenu").gameObject.SetActive(true);
        Host.Step(0.1f);
        List<EllavioDebugPage> pages = Find<DrawItDebug>().m_pages;
        Assert.Equal(new[] { "Average score queue: 3", "Player level: 1" }, pages[0].m_lines);
        // The second page holds a single line listing the everyday pack, starting with apple,
        // smiley face and sock.
        Assert.StartsWith("pack_everyday: apple, smiley face, sock", Assert.Single(pages[1].m_lines));
    }

    [Fact]
    public void OneWholeGameFromStartToResultsAndBack()
    {
        // Main plays a whole run from the start. Afterwards the tutorial is done, one game is
        // counted, coins exceed 100, the skip balance is 2 and the game screen is open again.
        Program.Main(new string[0]);
        Assert.True(SaveDataManager.GetBool("COMPLETED_FTUE"));
        Assert.Equal(1, SaveDataManager.GetInt("GAMES_PLAYED", 0));
        Assert.True(Balance("coin") > 100);
        Assert.Equal(2, Balance("skip"));
        Assert.NotNull(Find<GameScreen>());
    }
}
