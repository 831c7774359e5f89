using UnityEngine;

public class ScoreCounter : MonoBehaviour
{
    private int m_score;

    public void GiveScore()
    {
        m_score++;
    }

    public int GetScore()
    {
        return m_score;
    }
}
