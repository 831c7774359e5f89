/*
 * Shows a pencil visual only while a stroke is being drawn and makes it follow the mouse while the
 * left button is held. Stroke and guess events switch the visuals on or off, and Update uses that
 * visibility to decide whether to move the pencil.
 */
using UnityEngine;

public class DrawingPencil : MonoBehaviour {

    /// <summary>
    /// Offsets are fractions of the screen size, so 0 means no shift from the cursor.
    /// </summary>
    const float PENCIL_SCREEN_OFFSET_X = 0f;
    const float PENCIL_SCREEN_OFFSET_Y = 0f;

    public GameObject m_visuals;
    bool m_showPencil;

    private void Awake()
    {
        GameEvents.StartedStroke += GameEventsStartedStroke;
        GameEvents.FinishedStroke += GameEventsFinishedStroke;
        GameEvents.CorrectGuess += CorrectGuessHidePencil;

        m_visuals.SetActive(false);
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the static events from calling back into a destroyed object.
        GameEvents.StartedStroke -= GameEventsStartedStroke;
        GameEvents.FinishedStroke -= GameEventsFinishedStroke;
        GameEvents.CorrectGuess -= CorrectGuessHidePencil;
    }


    private void GameEventsStartedStroke()
    {
        m_visuals.SetActive(true);
    }

    private void GameEventsFinishedStroke()
    {
        m_visuals.SetActive(false);
    }

    public void CorrectGuessHidePencil()
    {
        m_visuals.SetActive(false);
    }

    // Update is called once per frame
    void Update () {

        if(m_visuals.activeSelf == true)
        {
            if (Input.GetMouseButton(0))
            {
                Vector3 screenPosition = Input.mousePosition;
                screenPosition.x += Screen.width * PENCIL_SCREEN_OFFSET_X;
                screenPosition.y += Screen.height * PENCIL_SCREEN_OFFSET_Y;
                
              
                Vector3 worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);
                // Setting z to 0 after conversion keeps the pencil on the drawing plane.
                worldPosition.z = 0;

                transform.position = worldPosition;
            }
        }
    }
}
