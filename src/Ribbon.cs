/*
 * Drives the word ribbon during a drawing round: it loads the current word pair into two sets of
 * text fields, plays the intro, success and skip animations, and checks guesses that arrive
 * through RobotSays. A guess is judged only after an animation event opens guessing, and a correct
 * guess closes it again. m_wordCount picks the pair, and AnimEventChangeWords advances it before
 * each reload. Every load raises per-word usage counts in save data.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.Utils;
using Core.Audio;
using Core.XP;

public class Ribbon : MonoBehaviour
{
    //Animator states
    private const string ANIM_RIBBONIIN = "RibbonIIn";
    private const string ANIM_RIBBONSUCCESS = "RibbonSuccess";
    private const string ANIM_RIBBONSKIPPED = "RibbonSkipped";
    private const string ANIM_RIBBONLOOP = "RibbonLoop";
    private const string ANIM_RIBBONINSINGLE = "RibbonInSingle";
    private const string ANIM_RIBBONSUCCESSSINGLE = "RibbonSuccessSingle";
    private const string ANIM_RIBBONSKIPPEDSINGLE = "RibbonSkippedSingle";
    private const string ANIM_DEFAULT = "Default";
    private const string ANIM_RIBBONLOOPSINGLE = "RibbonLoopSingle";
    private const string ANIM_RIBBONTUTORIALSUCCESSSINGLE = "RibbonTutorialSuccessSingle";
    private const string ANIM_RIBBONSUCCESSTUTORIAL = "RibbonSuccessTutorial";
    private const string ANIM_TUTORIALRIBBONIN = "TutorialRibbonIn";
    private const string ANIM_TUTORIALRIBBONINSINGLE = "TutorialRibbonInSingle";

    //Components
    public UI.UIAnimator m_uiAnimator;
    public Text m_word1Text;
    public Text m_word2Text;
    public Text m_word1BigText;
    public Text m_word2BigText;

    //Variables
    private int m_wordCount = 0;
    private DrawingDataParse.WordPair m_currentWordPair;
    private DrawingGuess m_machineThinksGuess;
    /// <summary>
    /// Set by AnimEventGameStart and AnimEventCanDrawAgain; a correct guess clears it, so later
    /// guesses for the same word are ignored.
    /// </summary>
    private bool m_canRecieveGuesses = false;
    private bool m_singleWord = false;
    private bool m_tutorial = false;

    //Setup events
    public void Awake()
    {
        // Handlers added here are removed in OnDestroy, so the events stop calling a destroyed
        // ribbon.
        GameEvents.TriggerSkipWord += HandleTriggerSkipWord;
        GameEvents.RobotSays += HandleRobotSays;
    }

    //Remove events
    public void OnDestroy()
    {
        GameEvents.TriggerSkipWord -= HandleTriggerSkipWord;
        GameEvents.RobotSays -= HandleRobotSays;
    }


    //Once the ribbon has been instantiated
    private void Start()
    {
        //Get single word setting
        DrawItServerObject.DrawItGameSettings set = DrawItGameSettingsManager.Instance.GetGameSettings();
        // Because of the OR, SetTutorial(true) called before Start forces single-word mode, but
        // SetTutorial(false) cannot switch off the game setting. SetTutorial must run before Start
        // for a tutorial intro to be chosen.
        m_singleWord = m_singleWord || set.gameplay.singleWordOption;

        //Grab the first set of words from the data
        GrabNextWords();

        if (m_singleWord)
        {
            m_uiAnimator.PlayAnimation(m_tutorial ? ANIM_TUTORIALRIBBONINSINGLE : ANIM_RIBBONINSINGLE);
        }
        else
        {
            m_uiAnimator.PlayAnimation(m_tutorial ? ANIM_TUTORIALRIBBONIN : ANIM_RIBBONIIN);
        }
    }

    public void SetTutorial(bool singleWord)
    {
        m_singleWord = singleWord;
        m_tutorial = true;
    }

    public void PlayTutorial2()
    {
        // Reopens guessing and reloads the pair at the current m_wordCount, then plays the
        // two-word tutorial intro whatever m_singleWord holds; the reload counts the words' usage
        // again.
        AnimEventCanDrawAgain();
        GrabNextWords();
        m_uiAnimator.PlayAnimation(ANIM_TUTORIALRIBBONIN);
    }

    //Handle ribbon sliding off
    private void HandleTriggerSkipWord()
    {
        // Only plays the skip animation; the word index and the text stay unchanged here.
        if (m_singleWord)
        {
            m_uiAnimator.PlayAnimation(ANIM_RIBBONSKIPPEDSINGLE);
        }
        else
        {
            m_uiAnimator.PlayAnimation(ANIM_RIBBONSKIPPED);
        }
    }

    //Animation trigger, helper for animation states and changing words
    public void AnimEventChangeWords()
    {
        // The index moves before the load, so the first call shows pair 1 after Start showed pair
        // 0.
        m_wordCount++;
        GrabNextWords();

        GameEvents.SendClearRibbon();
    }

    public void DoTimerSound()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.COUNT_DOWN, -1);
    }

    public void DoDrawSound() 
    {
    }

    public void WordsInSound()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.WORDS_IN, -1);
    }

    public void WordToBoardSound()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.WORDS_TO_BOARD, -1);
    }

    private void GrabNextWords()
    {
        //Grab next Strings for the words to be displayed
        DrawingDataParse.WordPair thePair = DrawingDataParse.Instance.GetWordPair(m_wordCount);

        //Set the text on the ribbon faces
        WordAccessor wa1 = MonoSingleton<WordsManager>.Instance.GetWordAccessor(thePair.word1);
        WordAccessor wa2 = MonoSingleton<WordsManager>.Instance.GetWordAccessor(thePair.word2);
        m_word1Text.text = Core.Localisation.TextManager.Get(wa1.m_localisationKey);
        m_word2Text.text = Core.Localisation.TextManager.Get(wa2.m_localisationKey);
        m_word1BigText.text = m_word1Text.text;
        m_word2BigText.text = m_word2Text.text;
        m_currentWordPair = thePair;

        //Increment times word used
        int howMany = SaveDataManager.GetInt("TIMES_WORD_USED_", wa1.m_wordID, 0);
        SaveDataManager.SetInt("TIMES_WORD_USED_", wa1.m_wordID, howMany + 1);

        //Check if single word
        if (!m_singleWord)
        {
            //Increment times word used
            howMany = SaveDataManager.GetInt("TIMES_WORD_USED_", wa2.m_wordID, 0);
            SaveDataManager.SetInt("TIMES_WORD_USED_", wa2.m_wordID, howMany + 1);
        }


    }

    public void AnimEventGameStart()
    {
        m_canRecieveGuesses = true;
        HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger();
        GameEvents.SendGameStarted();
    }

    public void AnimEventCanDrawAgain()
    {
        m_canRecieveGuesses = true;
        HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger();
        GameEvents.SendNextWordStartedStarted();
    }

    private void HandleRobotSays(string guess)
    {
        // Both sides are lower-cased, so "Cat" matches "cat". A correct guess closes guessing
        // before the success animation and event, while a wrong one sends its event and leaves
        // guessing open.
        if (m_canRecieveGuesses)
        {
            if (m_singleWord)
            {
                //Check for success
                if (guess.ToLower() == m_currentWordPair.word1.ToLower())
                {
                    m_canRecieveGuesses = false;
                    m_uiAnimator.PlayAnimation(m_tutorial ? ANIM_RIBBONTUTORIALSUCCESSSINGLE : ANIM_RIBBONSUCCESSSINGLE);
                    GameEvents.SendCorrectGuessEvent();
                }
                else
                {
                    GameEvents.SendIncorrectGuessEvent();
                }
            }
            else
            {
                //Check for success
                if (guess.ToLower() == m_currentWordPair.word1.ToLower() || guess.ToLower() == m_currentWordPair.word2.ToLower())
                {
                    m_canRecieveGuesses = false;
                    m_uiAnimator.PlayAnimation(m_tutorial ? ANIM_RIBBONSUCCESSTUTORIAL : ANIM_RIBBONSUCCESS);
                    GameEvents.SendCorrectGuessEvent();
                }
                else
                {
                    GameEvents.SendIncorrectGuessEvent();
                }
            }
        }
    }

    public bool IsCorrectGuess(string guess)
    {
        // Uses the same match rule as HandleRobotSays, but changes no state and ignores
        // m_canRecieveGuesses.
        if (m_singleWord)
        {
            //Check for success
            if (guess.ToLower() == m_currentWordPair.word1.ToLower())
            {
                return true;
            }
        }
        else
        {
            //Check for success
            if (guess.ToLower() == m_currentWordPair.word1.ToLower() || guess.ToLower() == m_currentWordPair.word2.ToLower())
            {
                return true;
            }
        }

        return false;
    }

}
