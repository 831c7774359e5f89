using System.Collections;
using Core.Utils;
using UnityEngine;

/// <summary>
/// The round: scores the player's right guesses, spends a skip on the skip button, and opens the
/// results once the game is over.
/// </summary>
public class GameScreen : UI.Screen
{
    public static int ANALYTICS_SKIPS_USED;
    public static int ANALYTICS_CLEARS_USED;

    [SerializeField] private Kangaroo m_kangaroo;
    private bool m_gameOver;

    protected override void Awake()
    {
        base.Awake();
        ANALYTICS_SKIPS_USED = 0;
        ANALYTICS_CLEARS_USED = 0;
        GameScores.playerScore = 0;
        GameEvents.CorrectGuess += HandleCorrectGuess;
        GameEvents.GameOver += HandleGameOver;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameEvents.CorrectGuess -= HandleCorrectGuess;
        GameEvents.GameOver -= HandleGameOver;
    }

    private void HandleCorrectGuess()
    {
        if (!m_gameOver)
        {
            GameScores.playerScore++;
        }
    }

    private void HandleGameOver()
    {
        m_gameOver = true;
        StartCoroutine(ShowResults());
    }

    // Waits a frame so every GameOver handler, OpponentManager's among them, has stored its scores.
    private IEnumerator ShowResults()
    {
        yield return null;
        DrawItScreenManager.ReplaceAllScreens(DrawItScreenManager.Screen.RESULTS_SCREEN);
    }

    public void OnSkipPressed()
    {
        if (m_gameOver || BankManager.Instance.GetCurrencyBalance("skip") <= 0)
        {
            return;
        }
        MutationHistoryManager.Instance.DoBankTransaction("skip", -1, "skip_used");
        ANALYTICS_SKIPS_USED++;
        GameEvents.SendSkipPressed();
        m_kangaroo.PlayIn();
    }

    public void OnClearPressed()
    {
        ANALYTICS_CLEARS_USED++;
        GameEvents.SendClearPressed();
    }
}
