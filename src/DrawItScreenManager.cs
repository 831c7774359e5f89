using UnityEngine;

/// <summary>
/// Shows one screen at a time, each instantiated from the prefab the scene gives for it.
/// </summary>
public class DrawItScreenManager : MonoBehaviour
{
    public enum Screen
    {
        START_SCREEN,
        INTERACTIVE_TUTORIAL_SCREEN,
        FINDING_PLAYERS_SCREEN,
        GAME_SCREEN,
        RESULTS_SCREEN
    }

    private static DrawItScreenManager s_instance;

    // One prefab per Screen value, in the enum's order.
    [SerializeField] private GameObject[] m_screenPrefabs;
    private GameObject m_currentScreen;

    void Awake()
    {
        s_instance = this;
    }

    void Start()
    {
        ReplaceAllScreens(Screen.START_SCREEN);
    }

    public static void ReplaceAllScreens(Screen screen)
    {
        Debug.Log("Screen: " + screen);
        if (s_instance.m_currentScreen != null)
        {
            Destroy(s_instance.m_currentScreen);
        }
        s_instance.m_currentScreen = Instantiate(s_instance.m_screenPrefabs[(int)screen], s_instance.transform);
    }
}
