/*
 * Shows the end-of-round standings for the player and three AI opponents, turns each placing into
 * a coin reward and sends the player back to the start screen. Awake reads the scores from
 * GameScores, ranks them with one of three tie rules from the level-complete settings, fills the
 * four rows, works out the player's coins and XP points, and picks either a skip offer or a
 * double-coins offer. Coins are banked only when Continue is pressed or a rewarded-ad path runs.
 * Every exit goes through TransitionToHomeScreen, which saves, counts declined skip offers and may
 * show an interstitial.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;
using Core.Audio;
using Core.Analytics;
using Core.Token;
using Kanga;
using Kanga.Market;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Core.Localisation;
using Core.Ads;
using Core.Popup;
using DrawItServerObject;
using Core;
using Core.XP;

#pragma warning disable CS0618 // Type or member is obsolete

public class ResultsScreen : UI.Screen
{
    //Ad location
    private const string DOUBLE_COINS = "DOUBLE_COINS_RESULTS";
    /// <summary>
    /// Each ad-location key is passed both to the availability check and to the show call, so the
    /// two always refer to the same placement.
    /// </summary>
    private const string EXTRA_SKIPS = "EXTRA_SKIPS";

    //UI Text
    public Text m_firstPlaceName;
    public Text m_firstPlacePoints;
    public Text m_firstPlaceCoins;
    public Text m_firstPlaceBonus;
    public Image m_firstPlaceBG;

    public Text m_secondPlaceName;
    public Text m_secondPlacePoints;
    public Text m_secondPlaceCoins;
    public Text m_secondPlaceBonus;
    public Image m_secondPlaceBG;

    public Text m_thirdPlaceName;
    public Text m_thirdPlacePoints;
    public Text m_thirdPlaceCoins;
    public Text m_thirdPlaceBonus;
    public Image m_thirdPlaceBG;

    public Text m_forthPlaceName;
    public Text m_forthPlacePoints;
    public Text m_forthPlaceCoins;
    public Text m_forthPlaceBonus;
    public Image m_forthPlaceBG;

    //Trophies
    public Animator m_firstTrophy;
    public Animator m_secondTrophy;
    public Animator m_thirdTrophy;
    public Animator m_forthTrophy;

    //Ad offers
    public GameObject m_skipsOfferButtonObject;
    public GameObject m_doubleOfferButtonObject;

    //Continue button
    public Text m_continueButtonText;

    //Player coin earnings
    public Text m_playerEarnings;
    public Text m_skipRewardText;

    //Background colours
    public Color m_playerColour;
    public Color m_aiColour;

    //Other
    public GameObject m_fanfareObject;
    /// <summary>
    /// Set only by the skips video callback; together with m_skipOffered it decides in
    /// TransitionToHomeScreen whether this visit counts as a passed-on skip offer.
    /// </summary>
    private bool m_skipsPressed = false;
    private bool m_skipOffered = false;
    /// <summary>
    /// Stays 0 when the double-coins offer is shown instead. It is both the amount AwardSkips banks
    /// and the amount subtracted for the balance_before analytics value.
    /// </summary>
    private int m_skipsOffered = 0;

    //Animations
    private const string ANIM_RESULTSSCREENINTRO = "ResultsScreenIntro";
    private const string ANIM_LEVELUPCURTAINSIN = "LevelUpCurtainsIn";
    private const string ANIM_XPIN = "XPIn";
    private const string ANIM_XPOUT = "XPOut";

    //Private score container
    public struct ScoreCont
    {
        public int score;
        public string nameOf;
        public bool isPlayer;
        /// <summary>
        /// Fixed slot from 1 to 4 given in Awake, with the player always 1; the comparers use it to
        /// spot an entry compared with itself.
        /// </summary>
        public int id;

        public ScoreCont(int _score, string _name, bool _isPlayer, int _id)
        {
            score = _score;
            nameOf = _name;
            isPlayer = _isPlayer;
            id = _id;
        }
    }

    //Private score storage
    private List<ScoreCont> m_score;

    //Coin values
    int m_playerCoinsEarned = 0;
    /// <summary>
    /// Raw game points of the player's row, not coins; AwardXP and the xp_awarded analytics value
    /// both scale this.
    /// </summary>
    int m_playerPointsToAward = 0;

    //Calculate score based on given position
    public static int GetScore(int pos, int points)
    {
        // Coins are the position bonus plus initialScore plus points times scoreModifier, all
        // multiplied by scoreScalar and rounded; e.g. bonus 10, initialScore 5, modifier 2, scalar
        // 2 and 4 points give (10 + 5 + 8) × 2 = 46.
        DrawItGameSettings gset = DrawItGameSettingsManager.Instance.GetGameSettings();

        float score = GetPosBonus(pos) + gset.levelCompleteSettings.initialScore + points * gset.levelCompleteSettings.scoreModifier;
        score *= gset.levelCompleteSettings.scoreScalar;
        return Mathf.RoundToInt(score);
    }

    public static int GetPosBonus(int pos)
    {
        // pos is 1-based, so first place reads positionScore[0]; a pos of 0, or one past the array
        // length, throws on the index.
        pos -= 1;
        DrawItGameSettings gset = DrawItGameSettingsManager.Instance.GetGameSettings();
        float points = gset.levelCompleteSettings.positionScore[pos];
        return Mathf.RoundToInt(points);
    }

    private void AwardXP(int points)
    {
        DrawItGameSettings gset = DrawItGameSettingsManager.Instance.GetGameSettings();

        // XP is points times xpModifier times the level-complete xpScalar, rounded once at the
        // end; e.g. 12 points, modifier 2.5 and scalar 1 give 30 XP.
        float xp = points * gset.xpSystemSettings.xpModifier;
        xp *= gset.levelCompleteSettings.xpScalar;
        int xpReward = Mathf.RoundToInt(xp);

        XPManager.Instance.GiveXP(xpReward);
    }

    public void AnimEventAwardXP()
    {
        // XP is not granted here; StartXPFillCallback goes to the animator with the XPIn animation
        // and makes the award.
        m_uiAnimator.PlayAnimation(ANIM_XPIN, StartXPFillCallback, 0f, false);
    }

    void StartXPFillCallback()
    {
        AwardXP(m_playerPointsToAward);
    }

    public void XPBarFillFinishedFill()
    {
        m_uiAnimator.PlayAnimation(ANIM_XPOUT, null, 0, false);
    }

    protected override void Awake()
    {
        base.Awake();

        DrawItGameSettings set = DrawItGameSettingsManager.Instance.GetGameSettings();

        List<ScoreCont> scores = new List<ScoreCont>();
        // The player always takes id 1 and the AIs ids 2 to 4, so exactly one entry has isPlayer
        // set and one of the four rows below always records the player's position.
        scores.Add(new ScoreCont(GameScores.playerScore, SaveDataManager.GetString("PLAYER_NAME"), true, 1));
        scores.Add(new ScoreCont(GameScores.ai1Score, GameScores.ai1Name, false, 2));
        scores.Add(new ScoreCont(GameScores.ai2Score, GameScores.ai2Name, false, 3));
        scores.Add(new ScoreCont(GameScores.ai3Score, GameScores.ai3Name, false, 4));

        // The tie mode only decides where the player lands among equal scores; any value other
        // than 0 or 1 falls through to the coin-flip comparer.
        if(set.levelCompleteSettings.playerPositionInTieMode == 0) // 0 is losing
        {
            scores.Sort(SortByScoreLoseTie);
        }
        else if (set.levelCompleteSettings.playerPositionInTieMode == 1) // 1 is winning
        {
            scores.Sort(SortByScoreWinTie);
        }
        else
        {
            scores.Sort(SortByScoreRandomTie);
        }

        m_score = scores;

        //Populate fields
        //First place
        m_firstPlaceName.text = scores[0].nameOf;
        m_firstPlacePoints.text = scores[0].score.ToString();
        m_firstPlaceCoins.text = GetScore(1, scores[0].score).ToString();
        m_firstPlaceBonus.text = "+" + GetPosBonus(1).ToString();

        // Sent as the position analytics value; one of the four player rows always sets it.
        int yourPosition = 0;
        // Only a first-place finish plays the fanfare; the other rows just enable their trophy,
        // colour the background and record the player's coins and points.
        if(scores[0].isPlayer)
        {
            m_firstTrophy.enabled = true;
            m_playerCoinsEarned = GetScore(1, scores[0].score);
            m_firstPlaceBG.color = m_playerColour;
            m_playerPointsToAward = scores[0].score;

            m_fanfareObject.SetActive(true);
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.FANFARE, -1);

            yourPosition = 1;
        }
        else
        {
            m_firstPlaceBG.color = m_aiColour;
        }

        //Second Place
        m_secondPlaceName.text = scores[1].nameOf;
        m_secondPlacePoints.text = scores[1].score.ToString();
        m_secondPlaceCoins.text = GetScore(2, scores[1].score).ToString();
        m_secondPlaceBonus.text = "+" + GetPosBonus(2).ToString();

        if (scores[1].isPlayer)
        {
            m_playerCoinsEarned = GetScore(2, scores[1].score);
            m_secondTrophy.enabled = true;
            m_secondPlaceBG.color = m_playerColour;
            m_playerPointsToAward = scores[1].score;
            yourPosition = 2;
        }
        else
        {
            m_secondPlaceBG.color = m_aiColour;
        }

        //Third Place
        m_thirdPlaceName.text = scores[2].nameOf;
        m_thirdPlacePoints.text = scores[2].score.ToString();
        m_thirdPlaceCoins.text = GetScore(3, scores[2].score).ToString();
        m_thirdPlaceBonus.text = "+" + GetPosBonus(3).ToString();

        if (scores[2].isPlayer)
        {
            m_thirdTrophy.enabled = true;
            m_playerCoinsEarned = GetScore(3, scores[2].score);
            m_thirdPlaceBG.color = m_playerColour;
            m_playerPointsToAward = scores[2].score;
            yourPosition = 3;
        }
        else
        {
            m_thirdPlaceBG.color = m_aiColour;
        }

        //Forth Place
        m_forthPlaceName.text = scores[3].nameOf;
        m_forthPlacePoints.text = scores[3].score.ToString();
        m_forthPlaceCoins.text = GetScore(4, scores[3].score).ToString();
        m_forthPlaceBonus.text = "+" + GetPosBonus(4).ToString();

        if (scores[3].isPlayer)
        {
            m_playerCoinsEarned = GetScore(4, scores[3].score);
            m_forthTrophy.enabled = true;
            m_forthPlaceBG.color = m_playerColour;
            m_playerPointsToAward = scores[3].score;
            yourPosition = 4;
        }
        else
        {
            m_forthPlaceBG.color = m_aiColour;
        }

        //Set the player's total coins earned
        m_playerEarnings.text = m_playerCoinsEarned.ToString();

        // A low skip balance gets the skips offer in place of the double-coins offer, and the two
        // buttons are never both active. The test is inclusive, so a balance equal to
        // showSkipsOfferThreshold still gets the skips offer.
        int skipCount = MonoSingleton<BankManager>.Instance.GetCurrencyBalance("skip");
        if (skipCount <= set.levelCompleteSettings.showSkipsOfferThreshold)
        {
            m_skipsOfferButtonObject.SetActive(true);
            m_doubleOfferButtonObject.SetActive(false);

            //Count of skip offers passed on
            int skipsPassed = SaveDataManager.GetInt("SKIPS_PASSED", 0);

            // With skipOfferIncreaseCount 3, visits at counts 0 to 2 offer skipsReward; the visit
            // that finds 3 offers skipRewardAfterYNotPressed and resets the counter to 0, so the
            // cycle starts again.
            if (skipsPassed >= set.levelCompleteSettings.skipOfferIncreaseCount)
            {
                SaveDataManager.SetInt("SKIPS_PASSED", 0);
                m_skipsOffered = set.levelCompleteSettings.skipRewardAfterYNotPressed;
            }
            else
            {
                m_skipsOffered = set.levelCompleteSettings.skipsReward;
            }

            //Text
            m_skipRewardText.text = string.Format(TextManager.Get("ResultsScreen.SkipButton"), m_skipsOffered);
            m_skipOffered = true;

        }
        else
        {
            m_skipsOfferButtonObject.SetActive(false);
            m_doubleOfferButtonObject.SetActive(true);
        }

        //Send game over and results analytics
        SendGameOverStats(yourPosition);

        //Increment games played count
        IncreaseGamesPlayed();

        //Set challenge completed 
        SetChallengeComplete();


        // The continue text stays hidden until ShowContinueButton's delay ends or
        // WillShowLevelUpPopup enables it first.
        m_continueButtonText.enabled = false;
        StartCoroutine(ShowContinueButton());

        MonoSingleton<AudioManager>.Instance.Stop(3);
    }

    public void WillShowLevelUpPopup()
    {
        // Enables the continue text at once, without waiting for the ShowContinueButton delay.
        m_continueButtonText.enabled = true;
    }

    //Show the continue button when required
    IEnumerator ShowContinueButton()
    {
        DrawItGameSettings gameSettings = DrawItGameSettingsManager.Instance.GetGameSettings();
        // The delay is set in milliseconds and divided as a double, so 1500 becomes 1.5 seconds
        // with no integer truncation.
        yield return new WaitForSeconds((float)(gameSettings.levelCompleteSettings.continueButtonDelayMilliseconds / 1000d));

        m_continueButtonText.enabled = true;
    }

    //Increment the games played count
    private void IncreaseGamesPlayed()
    {
        int current = SaveDataManager.GetInt("GAMES_PLAYED", 0);
        current++;
        SaveDataManager.SetInt("GAMES_PLAYED", current);
    }

    public void OnContinuePressed()
    {
        AwardCoins();
        TransitionToHomeScreen();
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.AUDIO_SFX_CONFIRM, -1);
    }

    //Watch a video to receive an extra skips, once video finished, transition to home
    public void OnExtraSkipsPressed()
    {
        // With no network the plain no-connection popup opens; with network but no ad ready, the
        // same popup gets the NoAdToShow text. In both cases nothing is awarded and the player
        // stays on this screen.
        bool hasConnection = Application.internetReachability != NetworkReachability.NotReachable;
        if (hasConnection)
        {
            if (MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd(EXTRA_SKIPS))
            {
                MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(WatchVideoForSkipsCallback, EXTRA_SKIPS);
            }
            else
            {
                PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection").Init("PopupNoConnection.NoAdToShow");
            }
        }
        else
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
        }
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.AUDIO_SFX_CONFIRM, -1);
    }

    //Watch a video to double the coins earned, once video finished, transition to home
    public void OnExtraCoinsPressed()
    {
        bool hasConnection = Application.internetReachability != NetworkReachability.NotReachable;
        if (hasConnection)
        {
            if (MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd(DOUBLE_COINS))
            {
                // Coins are banked once before the ad starts. WatchVideoForDoubleCallback banks
                // them a second time only for a finished video, so an unfinished video still pays
                // the normal amount.
                AwardCoins();
                MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(WatchVideoForDoubleCallback, DOUBLE_COINS);
            }
            else
            {
                PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection").Init("PopupNoConnection.NoAdToShow");
            }
        }
        else
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
        }

        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.AUDIO_SFX_CONFIRM, -1);
    }

    //Transition to the home screen
    private void TransitionToHomeScreen()
    {
        //Save data
        MonoSingleton<SaveDataManager>.Instance.Save();

        // This visit counts as a passed-on skip offer only when the offer was shown and its video
        // callback never ran.
        if(!m_skipsPressed && m_skipOffered)
        {
            int skipsPassed = SaveDataManager.GetInt("SKIPS_PASSED", 0);
            skipsPassed += 1;
            SaveDataManager.SetInt("SKIPS_PASSED", skipsPassed);
        }

        // The interstitial is attempted before the screen swap; AdsManager decides whether one
        // appears.
        TryShowInterstitial("after_results");
        DrawItScreenManager.ReplaceAllScreens(DrawItScreenManager.Screen.START_SCREEN);
    }

    //Once the video is complete
    public void WatchVideoForDoubleCallback(AdsManager.VideoResult result)
    {
        if(result == AdsManager.VideoResult.Finished)
        {
            AwardCoins();

            int coinsAfter = MonoSingleton<BankManager>.Instance.GetCurrencyBalance("coin");
            List<Dispatcher.Param> analyticsParams = new List<Dispatcher.Param>();
            analyticsParams.Add(new Dispatcher.Param("balance", coinsAfter));
            // By now the coins have been banked twice, once in OnExtraCoinsPressed and once above,
            // so balance_before subtracts double the earnings.
            analyticsParams.Add(new Dispatcher.Param("balance_before", coinsAfter - m_playerCoinsEarned*2));
            Dispatcher.SendEvent("video_for_coins", analyticsParams.ToArray());
        }

        TransitionToHomeScreen();
    }

    //Once the video is complete
    public void WatchVideoForSkipsCallback(AdsManager.VideoResult result)
    {
        // The normal coins are paid whatever the video's result; a finished video adds the skips.
        AwardCoins();
        if(result == AdsManager.VideoResult.Finished)
        {
            AwardSkips();

            int skipsAfter = MonoSingleton<BankManager>.Instance.GetCurrencyBalance("skip");
            List<Dispatcher.Param> analyticsParams = new List<Dispatcher.Param>();
            analyticsParams.Add(new Dispatcher.Param("balance", skipsAfter));
            // balance_before removes the skips AwardSkips just granted.
            analyticsParams.Add(new Dispatcher.Param("balance_before", skipsAfter - m_skipsOffered));
            Dispatcher.SendEvent("vid_for_skips", analyticsParams.ToArray());
        }

        //The skip offer was taken, so it is not counted as passed
        m_skipsPressed = true;
        TransitionToHomeScreen();
    }

    //Award all the coins earned
    private void AwardCoins()
    {
        // Each call banks the full m_playerCoinsEarned again; the double-coins path depends on
        // calling it twice.
        MonoSingleton<MutationHistoryManager>.Instance.DoBankTransaction("coin", m_playerCoinsEarned, "results_coins");
    }

    private void AwardSkips()
    {
        MonoSingleton<MutationHistoryManager>.Instance.DoBankTransaction("skip", m_skipsOffered, "results_skips");
    }

    //Interstitial
    private void TryShowInterstitial(string loc)
    {
        MonoSingleton<AdsManager>.Instance.TryToShowInterstitial(loc);
    }

    protected override void Start()
    {
        base.Start();

        StartCoroutine(PlayBackgroundMusic());
    }

    IEnumerator PlayBackgroundMusic()
    {
        // The looping menu music starts after a fixed two-second wait from Start.
        yield return new WaitForSeconds(2.0f);
        MonoSingleton<AudioManager>.Instance.Play(AudioClips.MENU_MUSIC, 1, 0ul, true, true);
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public static int SortByScoreWinTie(ScoreCont p1, ScoreCont p2)
    {
        // Equal ids mean an entry compared with itself, which returns 0. Higher scores sort first.
        // On a tie the player goes ahead of the AI, while two tied AIs return 0 and List.Sort,
        // which is not stable, orders them. E.g. player 5, AI 5, AI 3 sort as player, AI 5, AI 3.
        if (p1.id == p2.id)
        {
            return 0;
        }
        else if (p1.score > p2.score)
        {
            return -1;
        }
        else if (p1.score < p2.score)
        {
            return 1;
        }
        //Ties
        else if (p1.isPlayer)
        {
            return -1;
        }
        else if (p2.isPlayer)
        {
            return 1;
        }

        return 0;
    }

    public static int SortByScoreLoseTie(ScoreCont p1, ScoreCont p2)
    {
        // Same as SortByScoreWinTie except that a tied player goes after the AI, so player 5, AI
        // 5, AI 3 sort as AI 5, player 5, AI 3.
        if (p1.id == p2.id)
        {
            return 0;
        }
        else if (p1.score > p2.score)
        {
            return -1;
        }
        else if (p1.score < p2.score)
        {
            return 1;
        }
        //Ties
        else if (p1.isPlayer)
        {
            return 1;
        }
        else if (p2.isPlayer)
        {
            return -1;
        }

        return 0;
    }

    public static int SortByScoreRandomTie(ScoreCont p1, ScoreCont p2)
    {
        if (p1.id == p2.id)
        {
            return 0;
        }
        else if (p1.score > p2.score)
        {
            return -1;
        }
        else if (p1.score < p2.score)
        {
            return 1;
        }
        //Ties
        else
        {
            // Each comparison of the tied player draws a fresh coin, so the player's place among
            // equal scores is random; two tied AIs still return 0.
            bool coin = UnityEngine.Random.value < 0.5f;

            if (p1.isPlayer)
            {
                return coin ? -1 : 1;
            }
            else if (p2.isPlayer)
            {
                return coin ? 1 : -1;
            }
        }

        return 0;
    }

    #region Analytics
    //Send game over stats
    private void SendGameOverStats(int playerPosition)
    {
        // Must run after Awake fills the rows, because it reads m_playerCoinsEarned and
        // m_playerPointsToAward.
        DrawItGameSettings gset = DrawItGameSettingsManager.Instance.GetGameSettings();

        List<Dispatcher.Param> analyticsParams = new List<Dispatcher.Param>();
        // gameDuration is in milliseconds and the int cast truncates, so 90500 is sent as time 90.
        double durationSeconds = gset.gameplay.gameDuration / 1000d;
        analyticsParams.Add(new Dispatcher.Param("time", (int)durationSeconds));
        // word_choice is 1 for single-word games and 2 otherwise.
        analyticsParams.Add(new Dispatcher.Param("word_choice", gset.gameplay.singleWordOption ? 1 : 2));
        analyticsParams.Add(new Dispatcher.Param("score", GameScores.playerScore));
        analyticsParams.Add(new Dispatcher.Param("skips_used", GameScreen.ANALYTICS_SKIPS_USED));
        analyticsParams.Add(new Dispatcher.Param("clears_used", GameScreen.ANALYTICS_CLEARS_USED));
        analyticsParams.Add(new Dispatcher.Param("coins_earned", m_playerCoinsEarned));
        analyticsParams.Add(new Dispatcher.Param("coin_balance", MonoSingleton<BankManager>.Instance.GetCurrencyBalance("coin")));
        analyticsParams.Add(new Dispatcher.Param("xp_level", MonoSingleton<XPManager>.Instance.GetLevel()));
        analyticsParams.Add(new Dispatcher.Param("position", playerPosition));
        // xp_awarded is points times xpModifier, unrounded.
        float xpAwarded = m_playerPointsToAward * gset.xpSystemSettings.xpModifier;
        analyticsParams.Add(new Dispatcher.Param("xp_awarded", xpAwarded));

        int packsOwned = 0;
        int packsTotal = 0;
        WordPacksScreen.GetWordPacksOwnedAndTotal(ref packsOwned, ref packsTotal);
        analyticsParams.Add(new Dispatcher.Param("packs_collected", packsOwned));

        Dispatcher.SendEvent("drawit_game_over_stats", analyticsParams.ToArray());
    }

    private void SetChallengeComplete()
    {
        // Every results visit counts as a completed challenge, and the trigger gets the new total.
        int challengesComplete = SaveDataManager.GetInt("CHALLENGES_COMPLETED", 0);
        challengesComplete++;
        SaveDataManager.SetInt("CHALLENGES_COMPLETED", challengesComplete);

        MonoSingleton<MenuObserver>.Instance.FireTrigger(MenuObserver.Triggers.COMPLETED_CHALLENGE, challengesComplete);
    }
    #endregion
}
