using System.IO;
using Core.Utils;
using DrawItServerObject;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Reads the game settings from Assets/Settings/GameSettings.json once and hands out that copy.
/// </summary>
public class DrawItGameSettingsManager : MonoSingleton<DrawItGameSettingsManager>
{
    private DrawItGameSettings m_settings;
    private long m_tutorialTime;

    public DrawItGameSettings GetGameSettings()
    {
        if (m_settings == null)
        {
            string json = File.ReadAllText(Path.Combine(Application.dataPath, "Settings/GameSettings.json"));
            m_settings = JsonConvert.DeserializeObject<DrawItGameSettings>(json);
        }
        return m_settings;
    }

    public void SetTutorialTime(long milliseconds)
    {
        m_tutorialTime = milliseconds;
    }
}
