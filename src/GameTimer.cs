/*
 * Runs the round clock. When GameEvents.GameStarted fires, it resets the timer and starts the
 * whole-countdown animation, with a speed derived from the configured game duration. From then on,
 * Update adds up elapsed time and starts a clock-tick sound once the last SOUNDTIME seconds begin.
 * When that animation finishes, its callback plays the time-up sounds and raises game over. The
 * two public stage methods switch the fill and line animators to their later colour stages.
 */
using Core.Audio;
using Core.Utils;
using UI;
using UnityEngine;

public class GameTimer : MonoBehaviour {
    private const string ANIM_COUNTDOWN = "Countdown";
    private const string ANIM_TIMERDEFAULT = "TimerDefault";
    private const string ANIM_WHOLECOUNTDOWN = "WholeCountdown";
    private const string ANIM_FILLCOLOUR3 = "FillColour3";
    private const string ANIM_FILLCOLOUR2 = "FillColour2";
    private const string ANIM_FILLCOLOUR1 = "FillColour1";
    private const string ANIM_TIMERLINES3 = "TimerLines3";
    private const string ANIM_TIMERLINES2 = "TimerLines2";
    private const string ANIM_TIMERLINES1 = "TimerLines1";

    public RectTransform m_fillTransform;
    public UIAnimator m_uiAnimator;
    public UIAnimator m_uiAnimatorLines;
    public UIAnimator m_uiAnimatorFill;

    public const float TIMER = 60;

    public const float SOUNDTIME = 6;

    private float m_timer;

    private float m_gameDuration;
    private bool m_gameStarted = false;
    private bool m_playingSound = false;

    void Awake() {
        GameEvents.GameStarted += HandleGameStarted;
    }

    void OnDestroy() {
        GameEvents.GameStarted -= HandleGameStarted;
    }

    private void HandleGameStarted() {
        m_playingSound = false;
        m_timer = 0f;
        m_gameStarted = true;
        m_uiAnimator.PlayAnimation(ANIM_WHOLECOUNTDOWN, CallbackCountDownFinished);
        DrawItServerObject.DrawItGameSettings gameSettings = DrawItGameSettingsManager.Instance.GetGameSettings();
        // Duration is in milliseconds, so speed is its inverse in seconds: 60000 ms gives
        // 1000/60000 ≈ 0.0167, and m_gameDuration becomes 60 s.
        float speed = (float)(1000.0d / gameSettings.gameplay.gameDuration);
        m_gameDuration = gameSettings.gameplay.gameDuration / 1000f;
        m_uiAnimator.SetAnimatorSpeed(speed);
    } 
 
    void Update() {
        if (m_gameStarted) {
            m_timer += Time.deltaTime;
            // This fires once per game, since m_playingSound is cleared only in HandleGameStarted;
            // in a 60 s game the tick starts once m_timer passes 54 s.
            if (!m_playingSound && m_timer > m_gameDuration - GameTimer.SOUNDTIME) {
                m_playingSound = true;
                AudioManager.Instance.Play(AudioClips.CLOCK_TICK, 2);
            }
        }
    }

    public void CallbackCountDownFinished()
	{
        AudioManager.Instance.PlayOneShot(AudioClips.TIME_UP);
        AudioManager.Instance.PlayOneShot(AudioClips.TIME_UP2);
        GameEvents.SendGameOver();
	}

    public void AnimEventStage2()
    {
        m_uiAnimatorFill.PlayAnimation(ANIM_FILLCOLOUR2);
        m_uiAnimatorLines.PlayAnimation(ANIM_TIMERLINES2);
    }

    public void AnimEventState1()
    {
        m_uiAnimatorFill.PlayAnimation(ANIM_FILLCOLOUR1);
        m_uiAnimatorLines.PlayAnimation(ANIM_TIMERLINES1);
    }

}
