using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Names three opponents from Assets/Settings/Names.txt and loads the level's words and drawings;
/// the round starts once they are loaded.
/// </summary>
public class FindingPlayersScreen : UI.Screen
{
    protected override void Awake()
    {
        base.Awake();
        GameEvents.LoadFinished += HandleLoadFinished;

        List<string> names = File.ReadAllLines(Path.Combine(Application.dataPath, "Settings/Names.txt")).Where(n => n.Length > 0).ToList();
        GameScores.ai1Name = TakeName(names);
        GameScores.ai2Name = TakeName(names);
        GameScores.ai3Name = TakeName(names);

        DrawingDataParse.Instance.LoadDataForLevel();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameEvents.LoadFinished -= HandleLoadFinished;
    }

    private string TakeName(List<string> names)
    {
        int index = Random.Range(0, names.Count);
        string name = names[index];
        names.RemoveAt(index);
        return name;
    }

    private void HandleLoadFinished()
    {
        DrawItScreenManager.ReplaceAllScreens(DrawItScreenManager.Screen.GAME_SCREEN);
    }
}
