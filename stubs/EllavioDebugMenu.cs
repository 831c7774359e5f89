// Stand-in for the maker's debug menu: a holder of pages, each page a title and its lines.
using System.Collections.Generic;
using UnityEngine;

public class EllavioDebugMenu : MonoBehaviour
{
    [SerializeField] protected GameObject m_debugPage;
    [SerializeField] protected GameObject m_pageHolder;
    public List<EllavioDebugPage> m_pages = new List<EllavioDebugPage>();

    protected virtual void Start()
    {
        AddProjectPages();
    }

    protected virtual void AddProjectPages() { }
}

public class EllavioDebugPage : MonoBehaviour
{
    public string m_title;
    public List<string> m_lines = new List<string>();

    public virtual void Config(string title)
    {
        m_title = title;
    }
}
