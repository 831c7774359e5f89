using UnityEngine;

/// <summary>
/// A character's art; the object's name is the character item's clientID.
/// </summary>
public class CharacterThemeAccessor : MonoBehaviour
{
    public Sprite m_characterTalk;
    public Sprite m_characterThumbSmall;
    public GameObject m_prefabStroke;
}
