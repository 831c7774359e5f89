/*
 * Turns a JSON string of pen strokes into one LineRenderer per stroke, grouped under a fresh
 * "Drawing" object. DrawString parses the input into a DataSet, and Redraw then rebuilds the whole
 * picture. Redraw calls CleanUp first, which destroys the previous drawing, empties the shared
 * m_xPos and m_yPos buffers and creates a new parent. Each stroke then fills those buffers, copies
 * them into its line, and clears them before the next stroke.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class DataSet
{
  
    public string word { get; set; }
    public string countrycode { get; set; }
    public string timestamp { get; set; }
    public bool recognized { get; set; }
    public string key_id { get; set; }
    /// <summary>
    /// Nesting is strokes, then coordinate lists per stroke, then values, so drawing[i][0] holds
    /// the x values of stroke i.
    /// </summary>
    public List<List<List<float>>> drawing { get; set; }

}

[System.Serializable]
public class Data
{
    public List<List<List<float>>> drawing;
}

public class DrawingGuess
{
    public string name { get; set; }
    public float prob { get; set; }

}
public class DrawStringData : MonoBehaviour
{
    #region SetData     
    [SerializeField] private GameObject m_line;
    [SerializeField] private float m_scale;
    [SerializeField] private Transform m_drawingContainer;
    private DataSet m_dataSet;
    private GameObject m_currentChild;
    /// <summary>
    /// All our points 
    /// </summary>
    private List<float> m_xPos = new List<float>();
    private List<float> m_yPos = new List<float>();
    #endregion

    #region Mono
    public void DrawString(string input)
    {
     
        m_dataSet = new DataSet();
        // Expects an array of strokes such as [[[0,10],[0,5]]], which is one stroke through the
        // points (0,0) and (10,5) before scaling.
        m_dataSet.drawing = JsonConvert.DeserializeObject<List<List<List<float>>>>(input);
        
        Redraw();
    }
    #endregion

    #region ClassMethods
    /// <summary>
    /// From https://stackoverflow.com/questions/3482205/creating-a-stream-from-a-string-without-using-an-stringreader
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static System.IO.Stream GenerateStreamFromString(string s)
    {
        // Neither the writer nor the stream is disposed here, because disposing the StreamWriter
        // would also close the stream being returned.
        var stream = new MemoryStream();
        var writer = new StreamWriter(stream);
        writer.Write(s);
        // The flush pushes buffered text into the MemoryStream, and rewinding to 0 lets the caller
        // read from the start.
        writer.Flush();
        stream.Position = 0;
        return stream;
    }

    /// <summary>
    /// Clears our data list for a new drawing && adds new gameobeject to fill
    /// </summary>
    private void CleanUp()
    {
        if (m_currentChild != null) Destroy(m_currentChild);
        m_xPos.Clear();
        m_yPos.Clear();
        m_currentChild = new GameObject();
        m_currentChild.name = "Drawing";
        m_currentChild.transform.SetParent(m_drawingContainer);

        // A negative y scale flips the drawing vertically, so larger y values in the data end up
        // lower on screen.
        m_currentChild.transform.localScale = new Vector3(1,-1,1);
        m_currentChild.transform.localPosition = Vector3.one;
    }

    /// <summary>
    /// Redraw
    /// </summary>
    private void Redraw()
    {
      
        GameObject go = null;
        //Clean up current data
        CleanUp();
        //for each list in our dataset count
        for(int i = 0; i < m_dataSet.drawing.Count; i++)
        {
          
            //Instantiate our prefab
            go = Instantiate(m_line, m_currentChild.transform);
           

            //Loop though both lists 
            for (int y = 0; y < m_dataSet.drawing[i].Count; y++)
            {
                for(int x = 0; x < m_dataSet.drawing[i][y].Count; x++)
                {
                    // The first list of a stroke feeds the x buffer and every later list is
                    // appended to the y buffer.
                    if (y==0)
                    {
                        // Dividing by m_scale converts data units into world units, so with
                        // m_scale 100 a value of 255 becomes 2.55.
                        m_xPos.Add(m_dataSet.drawing[i][y][x] / m_scale);
                    }
                    else
                    {
                        m_yPos.Add(m_dataSet.drawing[i][y][x] / m_scale);
                    }
                }
            }
            //Setup lineRenderer to renderer points
            LineRenderer lr = go.GetComponent<LineRenderer>();
            // Point count follows the x buffer, and each y is read by the same index.
            lr.positionCount = m_xPos.Count;
            for(int x = 0; x < m_xPos.Count;x++)
            {
                lr.SetPosition(x, new Vector2(m_xPos[x], m_yPos[x]));
            }

            m_currentChild.transform.localPosition = new Vector3(0, 0, 0);
            // Clearing here keeps each stroke's points separate, because both buffers are shared
            // across iterations.
            m_xPos.Clear();
            m_yPos.Clear();
        }
        
        
      
    }
    #endregion

}
