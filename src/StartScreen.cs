using Core.Utils;

public class StartScreen : UI.Screen
{
    /// <summary>
    /// The first play goes through the tutorial; once it is completed, straight to finding players.
    /// </summary>
    public void OnPlayPressed()
    {
        bool completedFTUE = SaveDataManager.GetBool("COMPLETED_FTUE", false);
        DrawItScreenManager.ReplaceAllScreens(completedFTUE ? DrawItScreenManager.Screen.FINDING_PLAYERS_SCREEN : DrawItScreenManager.Screen.INTERACTIVE_TUTORIAL_SCREEN);
    }
}
