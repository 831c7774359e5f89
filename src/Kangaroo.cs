/*
 * Shows the equipped character's talking sprite at native size, or keeps the default image when
 * none is equipped; PlayIn plays the skip animation, and AnimEventTriggerSkip raises the
 * skip-word-started event.
 */
using Core.Utils;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class Kangaroo : BaseBehaviour {

    [SerializeField] private UIAnimator m_uiAnimator;
    [SerializeField] private Image m_image;

    private const string ANIM_SKIPPED = "Skipped";

    private const string ANIM_DEFAULT = "Default";

    protected override void Awake() {
        base.Awake();
        CharacterThemeAccessor currentlyEquippedCharacter = DrawItThemeUtils.Instance.GetCurrentlyEquippedCharacter();
        if (currentlyEquippedCharacter != null) {
            m_image.sprite = currentlyEquippedCharacter.m_characterTalk;
            m_image.SetNativeSize();
        }
    }

    public void PlayIn() {
        m_uiAnimator.PlayAnimation(ANIM_SKIPPED);
    }

    public void AnimEventTriggerSkip() {
        GameEvents.SendTriggerSkipWordStarted();
    }
}
