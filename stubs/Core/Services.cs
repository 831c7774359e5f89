// Stand-ins for the maker's framework services: audio, analytics, ads, haptics, menu triggers and popups log what they would do; strings and XP are kept for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Localisation;
using Core.Utils;
using Newtonsoft.Json;
using UnityEngine;

namespace Core.Audio
{
    public class AudioManager : MonoSingleton<AudioManager>
    {
        public void Play(string clip, int channel, ulong delay = 0, bool loop = false, bool fade = false) { Debug.Log("[Audio] play " + clip + " on channel " + channel); }
        public void PlayOneShot(string clip, int channel = -1, float volume = 1f) { Debug.Log("[Audio] one shot " + clip + " on channel " + channel); }
        public void Stop(int channel) { Debug.Log("[Audio] stop channel " + channel); }
    }
}

namespace Core.Analytics
{
    public static class Dispatcher
    {
        public class Param
        {
            public readonly string name;
            public readonly object value;

            public Param(string name, object value)
            {
                this.name = name;
                this.value = value;
            }
        }

        public static void SendEvent(string eventName, params Param[] parameters)
        {
            Debug.Log("[Analytics] " + eventName + " " + string.Join(", ", parameters.Select(p => p.name + "=" + p.value)));
        }
    }
}

namespace Core.Localisation
{
    /// <summary>English strings from Assets/Settings/Strings.json; a missing key reads as itself.</summary>
    public static class TextManager
    {
        private static string s_path;
        private static Dictionary<string, string> s_strings;

        public static string Get(string key)
        {
            string path = Path.Combine(Application.dataPath, "Settings/Strings.json");
            if (s_path != path)
            {
                s_strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
                s_path = path;
            }
            return s_strings.TryGetValue(key, out string text) ? text : key;
        }
    }
}

namespace Core.Ads
{
    /// <summary>Ad service stand-in: an ad is there and its video finishes unless a test says otherwise.</summary>
    public class AdsManager : MonoSingleton<AdsManager>
    {
        public enum VideoResult
        {
            Finished,
            Skipped
        }

        public bool m_adAvailable = true;
        public VideoResult m_videoResult = VideoResult.Finished;
        private bool m_bannersEnabled = true;

        public bool CanShowUserRequestedAd(string location) { return m_adAvailable; }

        public void ShowUserRequestedAd(Action<VideoResult> callback, string location)
        {
            Debug.Log("[Ads] video " + location + ": " + m_videoResult);
            callback(m_videoResult);
        }

        public void TryToShowInterstitial(string location) { Debug.Log("[Ads] interstitial " + location); }
        public bool AreBannerAdsEnabled() { return m_bannersEnabled; }
        public void EnableBannerAds(bool enable) { m_bannersEnabled = enable; }
    }
}

namespace Core.Popup
{
    public class PopupBase : BaseBehaviour
    {
        public static T ShowPopup<T>(string path) where T : PopupBase, new()
        {
            return new GameObject(path).AddComponent<T>();
        }
    }

    public class PopupNoConnection : PopupBase
    {
        public string m_message;

        protected override void Awake() { m_message = TextManager.Get("PopupNoConnection.NoConnection"); }

        public void Init(string key) { m_message = TextManager.Get(key); }

        protected override void Start() { Debug.Log("[Popup] " + m_message); }
    }
}

namespace Core.XP
{
    /// <summary>Total XP kept in save data; every 100 XP is a level.</summary>
    public class XPManager : MonoSingleton<XPManager>
    {
        public void GiveXP(int xp)
        {
            SaveDataManager.SetInt("XP_TOTAL", SaveDataManager.GetInt("XP_TOTAL", 0) + xp);
            Debug.Log("[XP] +" + xp + ", level " + GetLevel());
        }

        public int GetLevel() { return 1 + SaveDataManager.GetInt("XP_TOTAL", 0) / 100; }
    }
}

namespace Core
{
    public class MenuObserver : MonoSingleton<MenuObserver>
    {
        public enum Triggers
        {
            COMPLETED_CHALLENGE
        }

        public void FireTrigger(Triggers trigger, int value) { Debug.Log("[Menu] " + trigger + " " + value); }
    }

    public class HapticFeedbackManager
    {
        public static readonly HapticFeedbackManager LIGHT_IMPACT_HAPTIC = new HapticFeedbackManager();

        public void Trigger() { }
    }
}

namespace Core.Token { }
