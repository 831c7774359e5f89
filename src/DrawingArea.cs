using UnityEngine;

/// <summary>
/// Where the player draws: a pointer press starts a stroke and its release finishes it, while the
/// area is enabled.
/// </summary>
public class DrawingArea : MonoBehaviour
{
    public bool Enabled { get; set; } = true;
    private bool m_drawing;

    void Update()
    {
        bool pressed = Enabled && Input.GetMouseButton(0);
        if (pressed && !m_drawing)
        {
            m_drawing = true;
            GameEvents.SendStartedStrokeEvent();
        }
        else if (!pressed && m_drawing)
        {
            m_drawing = false;
            GameEvents.SendFinishedStrokeEvent();
        }
    }
}
