/*
 * Adds two project pages to the shared debug menu. Each page is a debug page prefab instance given
 * a page component and title: "Draw It" and "Word List". Both are added to m_pages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DrawItDebug : EllavioDebugMenu
{

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Called by the base menu. Each page is instantiated under the page holder before its
    /// component is configured.
    /// </summary>
    protected override void AddProjectPages()
    {
        //CUSTOM DEBUG
        GameObject go = Instantiate(m_debugPage, m_pageHolder.transform);
        DrawItDebugPage drawItDebugPage = go.AddComponent<DrawItDebugPage>();
        drawItDebugPage.Config("Draw It");
        m_pages.Add(drawItDebugPage);

        //WORD LISTS
        go = Instantiate(m_debugPage, m_pageHolder.transform);
        DrawItWordsDebugPage drawItWordsDebugPage = go.AddComponent<DrawItWordsDebugPage>();
        drawItWordsDebugPage.Config("Word List");
        m_pages.Add(drawItWordsDebugPage);
    }
}
