using System;
using System.Collections.Generic;
using System.Linq;
using Core.Ads;
using Core.Popup;
using Core.Utils;
using DrawItServerObject;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths the jobs rest on, related cases together.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void ForcedPacksComeFirstAndAreClearedAndUnownedPacksAreNeverChosen()
    {
        Open();
        DrawingDataParse parse = DrawingDataParse.Instance;
        string[] animals = WordsManager.Instance.GetPack("pack_animals").constantNames;
        // Over five games, no word from the unowned animals pack is ever chosen.
        for (int game = 0; game < 5; game++)
        {
            parse.GetWordPairsForThisGame();
            Assert.Empty(Enumerable.Range(0, 15).SelectMany(i => new[] { parse.GetWordPair(i).word1, parse.GetWordPair(i).word2 }).Intersect(animals));
        }
        // A forced pack fills the first pairs and is cleared once the level has loaded.
        SaveDataManager.SetString("MUST_INCLUDE_WORD_PACK_CODE", "pack_animals");
        List<int> loadedWhenFinished = LoadLevel();
        Assert.Equal(new[] { "lion", "octopus" }, new[] { parse.GetWordPair(0).word1, parse.GetWordPair(1).word1 });
        Assert.Equal(new[] { 30 }, loadedWhenFinished);
        Assert.Equal(string.Empty, SaveDataManager.GetString("MUST_INCLUDE_WORD_PACK_CODE"));

        // A pack of only six words still loads, as 6 sets making 3 pairs that repeat, so pair 3
        // equals pair 0.
        WordsManager.Instance.GetPack("pack_everyday").constantNames = new[] { "apple", "sock", "cake", "cup", "truck", "tornado" };
        Assert.Equal(new[] { 6 }, LoadLevel());
        Assert.Equal(parse.GetWordPair(0), parse.GetWordPair(3));
    }

    [Fact]
    public void TheRibbonJudgesOneWordInSingleWordModeAndIgnoresGuessesBeforeTheGameStarts()
    {
        Open();
        Settings.gameplay.singleWordOption = true;
        Find<StartScreen>().OnPlayPressed();
        RunUntil(() => Find<GameScreen>() != null, 5f);
        Host.Step(0.1f);
        Func<(int, int)> verdicts = Verdicts();
        // Guesses made before the ribbon has come in get no verdict.
        Guess(Pair().word1);
        Assert.Equal((0, 0), verdicts());
        Host.Run(1.1f);
        // In single-word mode only word1 counts, and word2 is judged wrong.
        Guess(Pair().word2);
        Guess(Pair().word1);
        Assert.Equal((1, 1), verdicts());
    }

    private List<int> Controls(int queued, int gamesPlayed, int chanceOfWorse, int chanceOfBetter)
    {
        // Host.Reset clears the save data, so the queue and game count are written after it and
        // before the scene is built.
        Host.Reset();
        SaveDataManager.SetString("SCORE_QUEUE", "{\"m_scoreQueue\":[" + string.Join(",", Enumerable.Repeat(queued, 5)) + "]}");
        SaveDataManager.SetInt("GAMES_PLAYED", gamesPlayed);
        m_root = null;
        Open();
        Settings.aiSettings.aiRandomChance.chanceOfWorseAI = chanceOfWorse;
        Settings.aiSettings.aiRandomChance.chanceOfBetterAI = chanceOfBetter;
        PlayRound();
        return BotConfigs().Select(c => Array.IndexOf(Settings.aiSettings.aIControls, c.aiControl)).ToList();
    }

    [Fact]
    public void TheAIBandFollowsTheScoreQueueAndOutsidePicksComeOnlyAfterEnoughGames()
    {
        // With 2 games played, even a 101 chance gives no outside pick, and a queue of 8 keeps
        // indices within 7 to 9.
        Assert.All(Controls(8, 2, 101, 101), i => Assert.InRange(i, 7, 9));
        // After 3 games, a sure worse roll on a queue of 5 gives indices from 0 to 4, and at least
        // one is below 4.
        List<int> worse = Controls(5, 3, 101, 0);
        Assert.All(worse, i => Assert.InRange(i, 0, 4));
        Assert.Contains(worse, i => i < 4);
        // A sure better roll gives indices from 6 to 9, and at least one is above 6.
        List<int> better = Controls(5, 3, 0, 101);
        Assert.All(better, i => Assert.InRange(i, 6, 9));
        Assert.Contains(better, i => i > 6);
    }

    [Fact]
    public void BotsClearSkipOrPassByTheirControlsPercentagesAndRollAgainAfterASkip()
    {
        foreach ((float clear, float skip, AutoDrawingPlayer.DrawingState[] states) in new[] {
            (100f, 0f, new[] { AutoDrawingPlayer.DrawingState.CLEAR }), (0f, 0f, new[] { AutoDrawingPlayer.DrawingState.PASS }),
            (50f, 50f, new[] { AutoDrawingPlayer.DrawingState.CLEAR, AutoDrawingPlayer.DrawingState.SKIP }), (0f, 100f, new[] { AutoDrawingPlayer.DrawingState.SKIP }) })
        {
            Host.Reset();
            m_root = null;
            Open();
            // At 50/50 each bot must end up clearing or skipping, and 0/100 always skips.
            SetControls(clear, skip);
            PlayRound();
            Assert.All(BotConfigs(), c => Assert.Contains(c.state, states));
        }
        // Setting no chances after a skip makes the next roll PASS within 15 s.
        SetControls(0f, 0f);
        Assert.True(RunUntil(() => BotConfigs().All(c => c.state == AutoDrawingPlayer.DrawingState.PASS), 15f));
    }

    [Fact]
    public void TiesPutThePlayerFirstOrLastByTheTieMode()
    {
        List<ResultsScreen.ScoreCont> scores = new List<ResultsScreen.ScoreCont> {
            new ResultsScreen.ScoreCont(2, "Ana", false, 2), new ResultsScreen.ScoreCont(4, "You", true, 1),
            new ResultsScreen.ScoreCont(4, "Bo", false, 3), new ResultsScreen.ScoreCont(6, "Cy", false, 4) };
        // With You and Bo tied at 4, the win-tie sort puts the player first and the lose-tie sort
        // puts the player last.
        scores.Sort(ResultsScreen.SortByScoreWinTie);
        Assert.Equal(new[] { "Cy", "You", "Bo", "Ana" }, scores.Select(s => s.nameOf));
        scores.Sort(ResultsScreen.SortByScoreLoseTie);
        Assert.Equal(new[] { "Cy", "Bo", "You", "Ana" }, scores.Select(s => s.nameOf));
    }

    [Fact]
    public void TheScoreQueueIsClampedAndKeptToItsLength()
    {
        PlayRound();
        OpponentManager opponents = Find<OpponentManager>();
        for (int i = 0; i < 6; i++)
        {
            // Each 50 is clamped, so six of them average to 9.
            opponents.LevelComplete(50);
        }
        Assert.Equal(9f, OpponentManager.GetAverageScoreForDebug());
        // -3 is clamped to 0, and the queue keeps 5 entries: (4 × 9 + 0) / 5 = 7.2.
        opponents.LevelComplete(-3);
        Assert.Equal(7.2f, OpponentManager.GetAverageScoreForDebug(), 3);
    }

    [Fact]
    public void SkipsAreOfferedAtOrUnderTheThresholdAndTheLargerOfferAfterEnoughPasses()
    {
        Open();
        Results();
        // The default 3 skips is above the threshold, so only the coin offer shows.
        Assert.False(Find<ResultsScreen>().m_skipsOfferButtonObject.activeSelf);
        Assert.True(Find<ResultsScreen>().m_doubleOfferButtonObject.activeSelf);

        SaveDataManager.SetInt("BANK_skip", 2);
        Results();
        // At 2 skips the offer is 3 skips, and passing it with Continue counts one pass.
        Assert.Equal("Watch a video for 3 skips", Find<ResultsScreen>().m_skipRewardText.text);
        Find<ResultsScreen>().OnContinuePressed();
        Assert.Equal(1, SaveDataManager.GetInt("SKIPS_PASSED", 0));

        // Three passes raise the offer to 5 skips and reset the pass count when it is shown.
        SaveDataManager.SetInt("SKIPS_PASSED", 3);
        Results();
        ResultsScreen results = Find<ResultsScreen>();
        Assert.Equal("Watch a video for 5 skips", results.m_skipRewardText.text);
        Assert.Equal(0, SaveDataManager.GetInt("SKIPS_PASSED", 0));
        results.OnExtraSkipsPressed();
        // 2 + 5 = 7 after the video.
        Assert.Equal(7, Balance("skip"));
        Assert.Equal(0, SaveDataManager.GetInt("SKIPS_PASSED", 0));
    }

    [Fact]
    public void CoinsAreDoubledOnlyOnAFinishedVideoAndPaidOnceOtherwise()
    {
        Open();
        GameScores.playerScore = 4;
        Results();
        int earned = int.Parse(Find<ResultsScreen>().m_playerEarnings.text);
        Find<ResultsScreen>().OnExtraCoinsPressed();
        // A finished video pays the earnings twice.
        Assert.Equal(100 + 2 * earned, Balance("coin"));

        Results();
        // A skipped video still pays the earnings once. The result stays set for the next press as
        // well.
        AdsManager.Instance.m_videoResult = AdsManager.VideoResult.Skipped;
        Find<ResultsScreen>().OnExtraCoinsPressed();
        Assert.Equal(100 + 3 * earned, Balance("coin"));

        Results();
        Find<ResultsScreen>().OnExtraSkipsPressed();
        // With the video still skipped, the skip offer adds no skips but the coins are paid once
        // more.
        Assert.Equal((100 + 4 * earned, 3), (Balance("coin"), Balance("skip")));
    }

    [Fact]
    public void WithoutAConnectionOrAnAdAPopupSaysSoAndNothingIsPaid()
    {
        Open();
        Results();
        // With no ad available, a popup shows and nothing is paid.
        AdsManager.Instance.m_adAvailable = false;
        Find<ResultsScreen>().OnExtraSkipsPressed();
        Assert.Equal("No video to show right now.", Find<PopupNoConnection>().m_message);
        UnityEngine.Object.Destroy(Find<PopupNoConnection>().gameObject);
        Host.Step(0.1f);

        // With no connection, the popup gives its own message. Balances stay at 100 coins and 3
        // skips.
        Application.internetReachability = NetworkReachability.NotReachable;
        Find<ResultsScreen>().OnExtraCoinsPressed();
        Assert.Equal("No internet connection.", Find<PopupNoConnection>().m_message);
        Assert.Equal((100, 3), (Balance("coin"), Balance("skip")));
    }

    [Fact]
    public void TheTutorialsHalvesFollowTheABGroup()
    {
        // Group 1 runs only the first half, and one right guess then leads straight into the game.
        OpenTutorial(1);
        Stroke();
        Guess("apple");
        Assert.True(RunUntil(() => Find<GameScreen>() != null, 2.5f));

        Host.Reset();
        OpenTutorial(2);
        // Group 2 starts on the second half's pair.
        Assert.Equal(("smiley face", "sock"), (Pair().word1, Pair().word2));
        Assert.Equal("Draw one of the two words.", Scene.Get<Text>(Find<InteractiveTutorialScreen>(), "m_tutorialText").text);
    }

    [Fact]
    public void TooManyWrongGuessesOrTheTimeLimitStopDrawingUntilClear()
    {
        OpenTutorial(0);
        InteractiveTutorialScreen tutorial = Find<InteractiveTutorialScreen>();
        Text text = Scene.Get<Text>(tutorial, "m_tutorialText");
        DrawingArea area = Scene.Get<DrawingArea>(tutorial, "m_drawingArea");
        Stroke();
        // Four wrong guesses keep drawing on, and the fifth locks it until Clear.
        for (int i = 0; i < 4; i++) Guess("circle");
        Assert.True(area.Enabled);
        Guess("circle");
        Assert.False(area.Enabled);
        Assert.Equal("Press Clear and try again.", text.text);

        tutorial.OnClearPressed();
        Assert.True(area.Enabled);
        Assert.Equal("Draw the word on the ribbon!", text.text);
        Stroke();
        // The time limit falls between 29 and 30.5 s of drawing.
        Host.Run(29f);
        Assert.True(area.Enabled);
        Host.Run(1.5f);
        Assert.False(area.Enabled);

        tutorial.OnClearPressed();
        Stroke();
        // A Clear after a new stroke brings back the opening prompt within 7.5 s.
        tutorial.OnClearPressed();
        Host.Run(7.5f);
        Assert.Equal("Draw the word on the ribbon!", text.text);
    }

    [Fact]
    public void ASkipWithNoSkipsLeftDoesNothing()
    {
        // With no skips left, pressing skip raises no event, spends nothing and keeps the pair.
        SaveDataManager.SetInt("BANK_skip", 0);
        PlayRound();
        int skips = 0;
        GameEvents.SkipPressedDelegate handler = () => skips++;
        GameEvents.SkipPressed += handler;
        DrawingDataParse.WordPair pair = Pair();
        Find<GameScreen>().OnSkipPressed();
        Host.Run(2.5f);
        GameEvents.SkipPressed -= handler;
        Assert.Equal((0, 0), (skips, Balance("skip")));
        Assert.Same(pair, Pair());
    }
}
