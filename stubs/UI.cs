// Stand-in for the maker's UI framework: screens, an animator that plays named clips (1 s at speed 1) and sends the clips' events, and UI events.
using System;
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

namespace UI
{
    public class Screen : BaseBehaviour
    {
        [SerializeField] protected UIAnimator m_uiAnimator;
    }

    public class UIAnimator : MonoBehaviour
    {
        /// <summary>The clip the animator enters on its own, as Unity's entry state.</summary>
        public string m_entryClip;
        /// <summary>A clip's animation events: method names sent to this object when the clip ends.</summary>
        public Dictionary<string, string[]> m_clipEvents = new Dictionary<string, string[]>();

        private string m_clip;
        private float m_progress;
        private float m_speed = 1f;
        private Action m_callback;

        private void Start()
        {
            if (m_clip == null && !string.IsNullOrEmpty(m_entryClip)) PlayAnimation(m_entryClip);
        }

        public void PlayAnimation(string clip)
        {
            PlayAnimation(clip, null);
        }

        public void PlayAnimation(string clip, Action callback, float normalizedTime = 0f, bool instant = false)
        {
            m_clip = clip;
            m_progress = normalizedTime;
            m_callback = callback;
        }

        public void SetAnimatorSpeed(float speed)
        {
            m_speed = speed;
        }

        private void Update()
        {
            if (m_clip == null) return;
            m_progress += Time.deltaTime * m_speed;
            if (m_progress < 1f) return;
            string clip = m_clip;
            Action callback = m_callback;
            m_clip = null;
            m_callback = null;
            if (m_clipEvents.TryGetValue(clip, out string[] events))
            {
                foreach (string method in events) gameObject.SendMessage(method);
            }
            if (callback != null) callback();
        }
    }

    public static class UIEvents
    {
        public static event Action GDPRPopupDisplayed;
        public static event Action GDPRPopupClosed;
    }
}

namespace UI.AI { }
namespace UI.MainMenu { }
