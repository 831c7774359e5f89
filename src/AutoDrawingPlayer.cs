/*
 * Replays stored stroke data as an animated line drawing for one computer-controlled player.
 * StartDrawing fetches a drawing from DrawingDataParse, rolls a decision with ConfigState and
 * rescales the points with DataManipulate; the GameStarted event then runs StartDelay, which
 * creates the first stroke. Each unpaused frame, Update calls Draw, which extends the current
 * LineRenderer point by point by scaled elapsed time and opens a new line whenever a stroke's
 * points run out. Once progress passes the decision fraction, a CLEAR state redraws the same word
 * and a SKIP state moves to the next word. A finished drawing instead scores and loads the next
 * word. The delay coroutines all share m_paused to halt Update while they wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UI.AI;
using UI.MainMenu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class AutoDrawingPlayer : MonoBehaviour
{
    /// <summary>
    /// Indices into each stroke's inner lists: x coordinates, y coordinates and timestamps.
    /// Timestamps are divided by 1000 wherever they are compared with seconds.
    /// </summary>
    const int X_POS = 0;
    const int Y_POS = 1;
    const int TIME = 2;
    private const string ANIM_SUCCESSOPPONENT = "SuccessOpponent";
    private const string ANIM_SUCCESS = "Success";
    private const string ANIM_DEFAULT = "Default";

    /// <summary>
    /// PASS lets the drawing run to the end. Update acts on SKIP or CLEAR once progress reaches
    /// m_decisionTimer.
    /// </summary>
    public enum DrawingState
    {
        PASS = 0,
        SKIP = 1,
        CLEAR = 2
    }

    /// <summary>
    /// Only IDs 0, 1 and 2 select a notification sound in EndDelay and a GameScores field in
    /// StopDrawing.
    /// </summary>
    [SerializeField]int m_playerID;
    [SerializeField] GameObject m_line;
    [SerializeField] Transform m_drawAreaScale;
    [SerializeField] Transform m_drawAreaParent;
    [SerializeField] UIAnimator m_anim;
    [SerializeField] Image m_correctHandImage;

    bool m_startDrawing = false;
    /// <summary>
    /// Scaled seconds since the current drawing began. It is not reset between strokes, so stroke
    /// timestamps count from the start of the whole drawing.
    /// </summary>
    float m_drawTime = 0f;
    /// <summary>
    /// Index of the LineRenderer position that LerpLinePos moves. It restarts at 1 because position
    /// 0 is the fixed stroke start.
    /// </summary>
    int m_currentLinePos = 1;
    int m_currentStroke = 0;
    int m_currentTime = 0;
    /// <summary>
    /// Fraction from 0 to 1 of the drawing's total time at which the CLEAR or SKIP decision fires.
    /// </summary>
    float m_decisionTimer = 0f;
    /// <summary>
    /// Set by StartDelay, StrokeDelay and SkipDelay while they wait. It stops both drawing and
    /// decisions in Update.
    /// </summary>
    bool m_paused = false;

    public struct PlayerConfig
    {
        public DrawingState state;
        public int currentWordIndex;
        public DrawItServerObject.DrawItGameSettings.AISettings.AIControl aiControl;
    }

    PlayerConfig m_playerConfig;
    DataSet m_data = null;
    LineRenderer lr;
    /// <summary>
    /// Every stroke object created, so ClearDrawing can destroy them together.
    /// </summary>
    List<GameObject> m_children = null;
    bool m_gameOver = false;

    CharacterThemeAccessor m_characterThemeAccessor;

    void Awake()
    {
        m_children = new List<GameObject>();
        // The negative y scale mirrors all strokes vertically, so larger y values in the data
        // appear lower in the area.
        m_drawAreaParent.localScale = new Vector3(1,-1,1);
        GameEvents.GameStarted += GameEvents_GameStarted;
        GameEvents.GameOver += HandleGameOver;
    }

    void HandleGameOver()
    {
        StopDrawing();
        m_gameOver = true;
    }

    private void GameEvents_GameStarted()
    {
        // The coroutine sets m_paused before its first wait, so Draw does not run until the start
        // delay ends, even though m_startDrawing is already true.
        StartCoroutine(StartDelay());
        m_startDrawing = true;
    }

    void OnDestroy()
    {
        GameEvents.GameStarted -= GameEvents_GameStarted;
        GameEvents.GameOver -= HandleGameOver;
    }

    void NewStroke()
    {
        GameObject go = null;
        DrawItServerObject.DrawItGameSettings gameSetting = DrawItGameSettingsManager.Instance.GetGameSettings();
        // The coloured prefab is switched to local space, so its points are placed relative to
        // m_drawAreaParent and take its flipped scale.
        if(gameSetting.characterSettings.aiDrawInColor)
        {
            go = Instantiate(m_characterThemeAccessor.m_prefabStroke, m_drawAreaParent);
            LineRenderer stroke = go.GetComponent<LineRenderer>();
            stroke.useWorldSpace = false;
        }
        else
            go = Instantiate(m_line, m_drawAreaParent);

        m_children.Add(go);

        lr = go.GetComponent<LineRenderer>();
        // Both positions start on the current point, giving a zero-length line that Draw then
        // stretches and extends.
        lr.positionCount = 2;
        lr.SetPosition(0, LineRenderPos());
        lr.SetPosition(1, LineRenderPos());
    }

    void HandleSkip()
    {
        ClearDrawing();
        StartCoroutine(SkipDelay());
    }

    IEnumerator SkipDelay()
    {
        m_paused = true;
        yield return new WaitForSeconds(m_playerConfig.aiControl.skipDelay/1000f);
        m_playerConfig.currentWordIndex++;      //SO THEY DONT USE THE SAME IMAGE
        // The incremented index is passed through m_playerConfig into GetData.
        ResetAndGetNewDrawing();
    }

    /// <summary>
    /// Finds the bounding box of all points, shifts it to start at 0, then multiplies by the
    /// smaller of width/rangeX and height/rangeY. This keeps the aspect ratio and fits the drawing
    /// inside the area. Example: x spans 10..110 and y spans 0..50 in a 200x200 area, so the
    /// factors are 2 and 4. Scaling by 2 maps x to 0..200 and y to 0..100. The DataSet is changed
    /// in place, and it is the same object held in DrawingDataParse's lists.
    /// </summary>
    void DataManipulate()
    {
        float minX = float.MaxValue, minY = float.MaxValue;
        float maxX = float.MinValue, maxY = float.MinValue;
        
        //GET MIN AND MAX VALUES
        for(int i = 0; i < m_data.drawing.Count; i ++)
        {
            for(int j = 0; j < m_data.drawing[i][X_POS].Count; j ++)
            {
                if (m_data.drawing[i][X_POS][j] < minX)
                    minX = m_data.drawing[i][X_POS][j];

                if (m_data.drawing[i][X_POS][j] > maxX)
                    maxX = m_data.drawing[i][X_POS][j];
            }

            for (int j = 0; j < m_data.drawing[i][Y_POS].Count; j++)
            {
                if (m_data.drawing[i][Y_POS][j] < minY)
                    minY = m_data.drawing[i][Y_POS][j];

                if (m_data.drawing[i][Y_POS][j] > maxY)
                    maxY = m_data.drawing[i][Y_POS][j];
            }
        }

        float width = m_drawAreaScale.GetComponent<RectTransform>().rect.width;
        float height = m_drawAreaScale.GetComponent<RectTransform>().rect.height;

        //MANIPULATE RECIEVED DATA TO FIT THE SCREEN
        
        float diffX = width / ( maxX -  minX );
        float diffY = height / ( maxY -  minY );
        float smallest = Mathf.Min(diffX, diffY);

        for(int i = 0; i < m_data.drawing.Count; i ++)
        {
            for(int j = 0; j < m_data.drawing[i][X_POS].Count; j ++)
            {
                m_data.drawing[i][X_POS][j] -= minX;
                m_data.drawing[i][X_POS][j] *= smallest;
            }

            for (int j = 0; j < m_data.drawing[i][Y_POS].Count; j++)
            {
                m_data.drawing[i][Y_POS][j] -= minY;
                m_data.drawing[i][Y_POS][j] *= smallest;
            }
        }
    }

    public void SetCharacter(CharacterThemeAccessor characterThemeAccessor)
    {
        m_correctHandImage.sprite = characterThemeAccessor.m_characterThumbSmall;
        m_characterThemeAccessor = characterThemeAccessor;
    }

    /// <summary>
    /// Ignored while a drawing is running. It prepares data only; the first line is created later
    /// by StartDelay.
    /// </summary>
    public void StartDrawing(DrawItServerObject.DrawItGameSettings.AISettings.AIControl aiSettings)
    {
        if (!m_startDrawing)
        {
            m_playerConfig.aiControl = aiSettings;
            m_data = DrawingDataParse.Instance.GetData(ref m_playerConfig);
            ConfigState();
            DataManipulate();
        }
    }

    void Update()
    {
        if (!m_paused && !m_gameOver)
        {
            if (m_startDrawing)
            {
                Draw();
            }

            // Example: with a decision fraction of 0.4 and a last timestamp of 5000, the decision
            // fires after 2 scaled seconds. Both actions then either pause or reset the time, so
            // the same decision does not fire again on the next frame.
            if (GetTimePercent() >= m_decisionTimer)
            {
                if (m_playerConfig.state == DrawingState.CLEAR)
                {
                    ResetAndStartAgain();
                }
                else if (m_playerConfig.state == DrawingState.SKIP)
                {
                    HandleSkip();
                }
            }
        }
    }

    float GetTimePercent()
    {
        return Mathf.Clamp01(m_drawTime / GetMaxTime());
    }

    /// <summary>
    /// The last timestamp of the last stroke, in seconds, is the drawing's total duration.
    /// </summary>
    float GetMaxTime()
    {
        int strokeCount = m_data.drawing.Count;
        int lastIndex = m_data.drawing[strokeCount - 1][TIME].Count;
        return m_data.drawing[strokeCount - 1][TIME][lastIndex - 1] / 1000f;
    }

    void Draw()
    {
        // A timeMultiplier of 2 plays the drawing twice as fast as its recorded timing.
        m_drawTime += Time.deltaTime * m_playerConfig.aiControl.timeMultiplier;
        // At most one point is consumed per frame, so points that fall due together are drawn over
        // the following frames.
        if (m_drawTime >= GetTimeToCheck())
        {
            //LERP LINE POS
            LerpLinePos();
            
            //INCREMENT COUNTERS
            m_currentTime++;
            m_currentLinePos ++;

            // The stroke's point count is its number of timestamps.
            if (m_currentTime >= GetCurrentStrokeCount()) //STROKE IS DONE
            {
                m_currentTime = 0;
                m_currentStroke++;
                if (m_currentStroke >= m_data.drawing.Count)   //DRAWING IS DONE
                {
                    m_startDrawing = false;
                    m_currentStroke = 0;
                    HandleDrawingFinished();
                }
                m_currentLinePos = 1;

                // StrokeDelay calls NewStroke immediately and only then pauses for the stroke
                // delay.
                StartCoroutine(StrokeDelay(NewStroke));
            }
            else if(lr)
            {
                // A new position is added only within a stroke. At a stroke change, the new line
                // from NewStroke already has its two positions.
                lr.positionCount += 1;
            }

            // Places the newest end on the point the counters now refer to.
            if (lr)
                lr.SetPosition(lr.positionCount - 1, LineRenderPos());
        }
    }

    void HandleDrawingFinished()
    {
        if (!m_gameOver)
        {
            ClearDrawing();
            StartCoroutine(EndDelay());
        }
    }

    /// <summary>
    /// The game-over check is repeated after the wait, because the game can end during the end
    /// delay.
    /// </summary>
    IEnumerator EndDelay()
    {
        yield return new WaitForSeconds(m_playerConfig.aiControl.endDelay/1000f);


        if(!m_gameOver)
        {
            m_anim.PlayAnimation(ANIM_SUCCESS);
            FinishAndGetNewDrawing();

            //SOUND
            if (m_playerID == 0)
            {
                Core.Audio.AudioManager.Instance.PlayOneShot(AudioClips.BOT_NOTIFICATION0);
            }
            if (m_playerID == 1)
            {
                Core.Audio.AudioManager.Instance.PlayOneShot(AudioClips.BOT_NOTIFICATION1);
            }
            if (m_playerID == 2)
            {
                Core.Audio.AudioManager.Instance.PlayOneShot(AudioClips.BOT_NOTIFICATION2);
            }
        }
    }

    /// <summary>
    /// Moves the active position toward the next point. It uses t = cumulative draw time / next
    /// point's absolute timestamp, for example 1.0 s / 2.0 s = 0.5, halfway. Vector2.Lerp clamps t
    /// to 0..1. Past a stroke's end, GetNextTime returns 0, so a positive draw time gives an
    /// infinite t that lands on the last point.
    /// </summary>
    void LerpLinePos()
    {
        if(lr && m_currentLinePos < lr.positionCount)
        {
            Vector2 currentPos = lr.GetPosition(m_currentLinePos - 1);
            Vector2 nextPos = NextLineRenderPos();
            Vector2 newPos = Vector2.Lerp(currentPos, nextPos, m_drawTime / GetNextTime());
            lr.SetPosition(m_currentLinePos, newPos);
        }
    }

    float GetNextTime()
    {
        float time = 0f;
        int index = m_currentTime + 1;
        // Past the stroke's last point there is no next timestamp, and 0 is returned.
        if(index >= m_data.drawing[m_currentStroke][TIME].Count)
        {
            time = 0f;
        }
        else
        {
            time = m_data.drawing[m_currentStroke][TIME][index]/1000f;
        }
        return time;
    }

    float GetTimeToCheck()
    {
        return m_data.drawing[m_currentStroke][TIME][m_currentTime]/1000f;
    }

    float GetCurrentX()
    {
        return m_data.drawing[m_currentStroke][X_POS][m_currentTime];
    }

    float GetCurrentY()
    {
        return m_data.drawing[m_currentStroke][Y_POS][m_currentTime];
    }

    float GetNextXPos()
    {
        int index = m_currentTime + 1;
        // Past the end this clamps to the stroke's last x, so the line stops rather than indexing
        // out of range.
        if(index >= m_data.drawing[m_currentStroke][X_POS].Count)
        {
            return m_data.drawing[m_currentStroke][X_POS][m_data.drawing[m_currentStroke][X_POS].Count - 1];
        }
        else
        {
            return m_data.drawing[m_currentStroke][X_POS][index];
        }
    }

    float GetNextYPos()
    {
        int index = m_currentTime + 1;
        if (index >= m_data.drawing[m_currentStroke][Y_POS].Count)
        {
            return m_data.drawing[m_currentStroke][Y_POS][m_data.drawing[m_currentStroke][Y_POS].Count - 1];
        }
        else
        {
            return m_data.drawing[m_currentStroke][Y_POS][index];
        }
    }

    Vector2 LineRenderPos()
    {
        return new Vector2(GetCurrentX(), GetCurrentY());
    }

    Vector2 NextLineRenderPos()
    {
        return new Vector2(GetNextXPos(), GetNextYPos());
    }

    int GetCurrentStrokeCount()
    {
        return m_data.drawing[m_currentStroke][TIME].Count;
    }

    /// <summary>
    /// Besides resetting the counters, this copies this player's ScoreCounter total into the
    /// GameScores slot for its ID.
    /// </summary>
    public void StopDrawing()
    {
         m_currentTime = 0;
        m_currentStroke = 0;
        m_currentLinePos = 1;
        m_drawTime = 0f;
        m_startDrawing = false;

         if (m_playerID == 0) {  GameScores.ai1Score = GetComponent<ScoreCounter>().GetScore(); }
         if (m_playerID == 1) {  GameScores.ai2Score = GetComponent<ScoreCounter>().GetScore(); }
         if (m_playerID == 2) {  GameScores.ai3Score = GetComponent<ScoreCounter>().GetScore(); }
    }

    /// <summary>
    /// This is the CLEAR path: the same word with another drawing. If no other drawing is found,
    /// the current data, already scaled, is kept. The state is re-rolled either way. StartDelay
    /// sets the pause at once, but its first stroke is created only after the delay, by which time
    /// the new data is in place.
    /// </summary>
    public void ResetAndStartAgain()
    {
        ClearDrawing();
        m_currentTime = 0;
        m_currentStroke = 0;
        m_currentLinePos = 1;
        m_drawTime = 0f;
        m_startDrawing = true;
        StartCoroutine(StartDelay());
        DataSet newDrawingForWord = DrawingDataParse.Instance.GetNewDrawingForWord(m_data);
        if(newDrawingForWord != null)
        {
            m_data = newDrawingForWord;
            DataManipulate();
        }
        
        ConfigState();
    }

    /// <summary>
    /// This is the SKIP path. The word index was already advanced by SkipDelay, so GetData picks
    /// from the next pair.
    /// </summary>
    public void ResetAndGetNewDrawing()
    {
        ClearDrawing();
        m_currentTime = 0;
        m_currentStroke = 0;
        m_currentLinePos = 1;
        m_drawTime = 0f;
        m_startDrawing = true;
        m_data = DrawingDataParse.Instance.GetData(ref m_playerConfig);
        ConfigState();
        DataManipulate();
        StartCoroutine(StartDelay());
    }

    void ClearDrawing()
    {
        foreach(GameObject go in m_children)
        {
            Destroy(go);
        }
        m_children.Clear();
    }

    /// <summary>
    /// Awards a point and advances to the next word pair before fetching and rescaling the new
    /// drawing.
    /// </summary>
    public void FinishAndGetNewDrawing()
    {
        GetComponent<ScoreCounter>().GiveScore();
        m_playerConfig.currentWordIndex++;
        ClearDrawing();
        m_currentTime = 0;
        m_currentStroke = 0;
        m_currentLinePos = 1;
        m_drawTime = 0f;
        m_startDrawing = true;
        m_data = DrawingDataParse.Instance.GetData(ref m_playerConfig);
        ConfigState();
        DataManipulate();
        StartCoroutine(StartDelay());
    }

    IEnumerator StartDelay()
    {
        m_paused = true;
        yield return new WaitForSeconds(m_playerConfig.aiControl.startDelay / 1000f);
        NewStroke();
        m_paused = false;
    }

    IEnumerator StrokeDelay(Action callBack)
    {
        // Runs the callback before pausing, so the new line exists while the stroke delay waits.
        callBack.Invoke();
        m_paused = true;
        yield return new WaitForSeconds(m_playerConfig.aiControl.strokeDelay/1000f);
        m_paused = false;
    }

    void ConfigState()
    {
        // UnityEngine.Random.Range for floats includes both ends.
        m_decisionTimer = UnityEngine.Random.Range(m_playerConfig.aiControl.decisionMinPercent, m_playerConfig.aiControl.decisionMaxPercent);

        float totalPer = 0f;
        totalPer += m_playerConfig.aiControl.percentageToClear;
        totalPer += m_playerConfig.aiControl.percentageToSkip;
 
        // A roll from 0 to 100. CLEAR wins when the roll is at or below the clear percentage, SKIP
        // when it is at or below the running total of both, and PASS takes the rest. A zero
        // percentage never selects its state.
        float randomNumber = UnityEngine.Random.Range(0f, 100f);
        if(randomNumber <= m_playerConfig.aiControl.percentageToClear && !Mathf.Approximately(m_playerConfig.aiControl.percentageToClear, 0f))
        {
            m_playerConfig.state = DrawingState.CLEAR;
        }
        else if(randomNumber <= totalPer && !Mathf.Approximately(m_playerConfig.aiControl.percentageToSkip, 0f))
        {
            m_playerConfig.state = DrawingState.SKIP;
        }
        else
        {
            m_playerConfig.state = DrawingState.PASS;
        }
    }
}
