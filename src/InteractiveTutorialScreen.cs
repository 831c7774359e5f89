/*
 * Drives the interactive first-time tutorial as a small state machine fed by game events. The
 * first stroke starts a failure time limit and a delayed keep-drawing prompt, and a correct guess
 * cancels both and moves on. Too many wrong guesses, or the time limit running out, lock the
 * drawing area until clear is pressed. The A/B group decides two things: whether play starts with
 * the single-object apple round or jumps straight to the two-object second round, and whether
 * finishing the first round leads to the second round or straight into the game. Banner ads are
 * switched off for this screen and restored on leaving it.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using DrawItServerObject;
using Evrario;
using UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class InteractiveTutorialScreen : UI.Screen {
    public const string OBJECT_TO_DRAW = "apple";
    public const string OBJECT_1_TO_DRAW = "smiley face";
    public const string OBJECT_2_TO_DRAW = "sock";

    private const string FTUE_DRAW_WORD = "FTUE.DrawWord";
    private const string FTUE_GAME_WILL_GUESS = "FTUE.GameWillGuess";
    private const string FTUE_KEEP_DRAWING = "FTUE.KeepDrawing";
    private const string FTUE_SCORE_POINTS = "FTUE.ScorePoints";
    private const string FTUE_USE_CLEAR = "FTUE.UseClear";
    private const string FTUE_PERFECT = "FTUE.Perfect";
    private const string FTUE_DRAW_ONE = "FTUE.DrawOne";

    private const string ANIM_EMPTY = "Empty";
    private const string ANIM_1DRAWWORD = "1DrawWord";
    private const string ANIM_2GAMEWILLGUESS = "2GameWillGuess";
    private const string ANIM_3KEEPDRAWING = "3KeepDrawing";
    private const string ANIM_4SCORETOWIN = "4ScoreToWin";
    private const string ANIM_USECLEAR = "UseClear";
    private const string ANIM_DRAWONE = "DrawOne";

    [SerializeField] private Ribbon m_ribbon;
    [SerializeField] private Text m_tutorialText;
    [SerializeField] private GameObject m_apple;

    [SerializeField] private DrawingArea m_drawingArea;

    /// <summary>
    /// Holds the current step; only DRAW_WORD and DRAW_ONE let a new stroke start the timers, so
    /// later strokes do nothing until a clear resets the step.
    /// </summary>
    private TutorialState m_tutorial;
    private int m_numIncorrectGuesses;
    private bool m_bannersEnabled;
    private bool m_tutorial2;

    /// <summary>
    /// Handles of the running time-limit and keep-drawing coroutines, kept so that every exit path
    /// can stop them; each one is set to null once stopped.
    /// </summary>
    Coroutine m_timeLimit;
    Coroutine m_keepDrawing;

    enum TutorialState {
        DRAW_WORD,
        GAME_WILL_GUESS,
        KEEP_DRAWING,
        SCORE_TO_WIN,
        DRAW_ONE
    }

    protected override void Awake() {
        base.Awake();
        GameEvents.StartedStroke += GameEvents_StartedStroke;
        GameEvents.CorrectGuess += GameEvents_CorrectGuess;
        GameEvents.IncorrectGuess += GameEvents_IncorrectGuess;
        GameEvents.ClearPressed += GameEvents_ClearPressed;

        UIEvents.GDPRPopupDisplayed += UIEvents_GDPRPopupDisplayed;
        UIEvents.GDPRPopupClosed += UIEvents_GDPRPopupClosed;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        GameEvents.StartedStroke -= GameEvents_StartedStroke;
        GameEvents.CorrectGuess -= GameEvents_CorrectGuess;
        GameEvents.IncorrectGuess -= GameEvents_IncorrectGuess;
        GameEvents.ClearPressed -= GameEvents_ClearPressed;

        UIEvents.GDPRPopupDisplayed -= UIEvents_GDPRPopupDisplayed;
        UIEvents.GDPRPopupClosed -= UIEvents_GDPRPopupClosed;
    }

    private void UIEvents_GDPRPopupDisplayed() {
        // The drawing area is locked while the consent popup is open and unlocked again when it
        // closes.
        m_drawingArea.Enabled = false;
    }

    private void UIEvents_GDPRPopupClosed() {
        m_drawingArea.Enabled = true;
    }

    protected override void Start() {
        base.Start();
        // Remembers whether banners were on before hiding them, so that ContinueToGame can restore
        // the same setting.
        m_bannersEnabled = AdsManager.Instance.AreBannerAdsEnabled();
        AdsManager.Instance.EnableBannerAds(false);

        FTUEAB.FTUEGroup group = (FTUEAB.FTUEGroup)ClientAB.Instance.GetCurrentGroup();
        if (group.scheme == FTUEAB.FTUEGroupType.INTERACTIVE_SECOND_HALF) {
            SetupForTutorial2();
        } else {
            DrawingDataParse.Instance.LoadInterativeTutorialData(OBJECT_TO_DRAW, OBJECT_TO_DRAW);
            m_ribbon.SetTutorial(true);
            m_tutorialText.text = TextManager.Get(FTUE_DRAW_WORD);

            m_uiAnimator.PlayAnimation(ANIM_1DRAWWORD);
        }
    }

    private void SetupForTutorial2() {
        DrawingDataParse.Instance.LoadInterativeTutorialData(OBJECT_1_TO_DRAW, OBJECT_2_TO_DRAW);
        m_ribbon.SetTutorial(false);

        // Resets the wrong-guess count, which may still hold the first round's misses or the -10
        // set by a clear.
        m_numIncorrectGuesses = 0;

        m_tutorial = TutorialState.DRAW_ONE;
        m_uiAnimator.PlayAnimation(ANIM_DRAWONE);
        m_tutorialText.text = TextManager.Get(FTUE_DRAW_ONE);
        m_apple.SetActive(false);
        // Marks the second round, so the next correct guess goes to the game and a clear returns
        // to the DRAW_ONE prompt.
        m_tutorial2 = true;
    }

    private void GameEvents_StartedStroke() {
        switch (m_tutorial) {
            case TutorialState.DRAW_ONE:
            case TutorialState.DRAW_WORD:
                m_timeLimit = StartCoroutine(Failed());
                m_tutorialText.text = TextManager.Get(FTUE_GAME_WILL_GUESS);
                m_uiAnimator.PlayAnimation(ANIM_2GAMEWILLGUESS);
                m_tutorial = TutorialState.GAME_WILL_GUESS;
                m_keepDrawing = StartCoroutine(MoveToKeepDrawing());
                break;
        }
    }

    private IEnumerator Failed() {
        DrawItGameSettings gameSettings = DrawItGameSettingsManager.Instance.GetGameSettings();
        // WaitForSeconds takes seconds, hence the configured limit is divided by 1000.
        yield return new WaitForSeconds(gameSettings.tutorialSettings.timeLimit / 1000);
        FailedTutorial();
    }

    private IEnumerator MoveToKeepDrawing() {
        // If no correct guess arrives within 7 seconds of the first stroke, the prompt advances to
        // KEEP_DRAWING.
        yield return new WaitForSeconds(7.0f);
        m_tutorialText.text = TextManager.Get(FTUE_KEEP_DRAWING);
        m_uiAnimator.PlayAnimation(ANIM_3KEEPDRAWING);
        m_tutorial = TutorialState.KEEP_DRAWING;
    }

    private void GameEvents_CorrectGuess() {
        // Both timers must stop here; otherwise the time limit could still call FailedTutorial
        // after the round is won.
        if (m_timeLimit != null) {
            StopCoroutine(m_timeLimit);
            m_timeLimit = null;
        }

        if (m_keepDrawing != null) {
            StopCoroutine(m_keepDrawing);
            m_keepDrawing = null;
        }

        m_tutorialText.text = TextManager.Get(m_tutorial2 ? FTUE_PERFECT : FTUE_SCORE_POINTS);

        m_uiAnimator.PlayAnimation(ANIM_4SCORETOWIN);
        m_tutorial = TutorialState.SCORE_TO_WIN;
        m_apple.SetActive(false);

        FTUEAB.FTUEGroup group = (FTUEAB.FTUEGroup)ClientAB.Instance.GetCurrentGroup();
        // The first-half group and the second round both finish into the game; any other group
        // plays the second round next.
        if (group.scheme == FTUEAB.FTUEGroupType.INTERACTIVE_FIRST_HALF || m_tutorial2) {
            StartCoroutine(ContinueToGame());
        } else {
            StartCoroutine(ContinueToTutorial2());
        }
    }

    private IEnumerator ContinueToTutorial2() {
        yield return new WaitForSeconds(2.0f);
        SetupForTutorial2();
        m_ribbon.PlayTutorial2();
    }

    private IEnumerator ContinueToGame() {
        yield return new WaitForSeconds(2.0f);
        // Stores the real time since startup, in milliseconds, at the moment the tutorial ends.
        DrawItGameSettingsManager.Instance.SetTutorialTime((long)(Time.realtimeSinceStartup * 1000));
        AdsManager.Instance.EnableBannerAds(m_bannersEnabled);
        SaveDataManager.SetBool("COMPLETED_FTUE", true);
        DrawItScreenManager.ReplaceAllScreens(DrawItScreenManager.Screen.FINDING_PLAYERS_SCREEN);
        Dispatcher.SendEvent("tutorial_played");
        AudioManager.Instance.PlayOneShot(AudioClips.AUDIO_SFX_CONFIRM, -1, 1f);
    }

    private void GameEvents_IncorrectGuess() {
        m_numIncorrectGuesses++;
        DrawItGameSettings gameSettings = DrawItGameSettingsManager.Instance.GetGameSettings();
        // With numGuesses at 3, the third wrong guess triggers the failure.
        if (m_numIncorrectGuesses >= gameSettings.tutorialSettings.numGuesses) {
            FailedTutorial();
        }
    }

    private void FailedTutorial() {
        if (m_timeLimit != null) {
            StopCoroutine(m_timeLimit);
            m_timeLimit = null;
        }

        if (m_keepDrawing != null) {
            StopCoroutine(m_keepDrawing);
            m_keepDrawing = null;
        }

        // Drawing stays locked until a clear press, whose handler enables it again.
        m_drawingArea.Enabled = false;
        m_tutorialText.text = TextManager.Get(FTUE_USE_CLEAR);
        m_uiAnimator.PlayAnimation(ANIM_USECLEAR);
    }

    public void OnClearPressed() {
        // Only raises the event; the reset itself happens in GameEvents_ClearPressed, which also
        // runs for clear presses raised elsewhere.
        GameEvents.SendClearPressed();
    }

    private void GameEvents_ClearPressed() {
        if (m_timeLimit != null) {
            StopCoroutine(m_timeLimit);
            m_timeLimit = null;
        }

        if (m_keepDrawing != null) {
            StopCoroutine(m_keepDrawing);
            m_keepDrawing = null;
        }

        // Starting from -10 means numGuesses + 10 further wrong guesses are needed before the
        // tutorial fails again; with numGuesses at 3, that is 13.
        m_numIncorrectGuesses = -10;
        m_drawingArea.Enabled = true;
        m_tutorialText.text = TextManager.Get(m_tutorial2 ? FTUE_DRAW_ONE : FTUE_DRAW_WORD);
        m_uiAnimator.PlayAnimation(m_tutorial2 ? ANIM_DRAWONE : ANIM_1DRAWWORD);

        // The step is set to DRAW_WORD even in the second round; StartedStroke treats DRAW_WORD
        // and DRAW_ONE alike, so the next stroke restarts the timers either way.
        m_tutorial = TutorialState.DRAW_WORD;
    }
}
