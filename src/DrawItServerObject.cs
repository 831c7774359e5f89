namespace DrawItServerObject
{
    public class DrawItGameSettings
    {
        public Gameplay gameplay;
        public CharacterSettings characterSettings;
        public AISettings aiSettings;
        public LevelCompleteSettings levelCompleteSettings;
        public XPSystemSettings xpSystemSettings;
        public TutorialSettings tutorialSettings;

        public class Gameplay
        {
            public int gameDuration;
            public bool singleWordOption;
        }

        public class CharacterSettings
        {
            public bool aiDrawInColor;
        }

        public class AISettings
        {
            public int scoreQueueLength;
            public int[] defaultScoreQueue;
            public int minSpreadForAI;
            public int maxSpreadForAI;
            public int minScoreForQueue;
            public int maxScoreForQueue;
            public AIRandomChance aiRandomChance;
            public AIControl[] aIControls;

            public class AIRandomChance
            {
                public int minNumberOfGames;
                public int chanceOfWorseAI;
                public int chanceOfBetterAI;
            }

            public class AIControl
            {
                public int startDelay;
                public int strokeDelay;
                public int endDelay;
                public int skipDelay;
                public float timeMultiplier;
                public float decisionMinPercent;
                public float decisionMaxPercent;
                public float percentageToClear;
                public float percentageToSkip;
            }
        }

        public class LevelCompleteSettings
        {
            public int playerPositionInTieMode;
            public int initialScore;
            public float scoreModifier;
            public float scoreScalar;
            public float[] positionScore;
            public float xpScalar;
            public int showSkipsOfferThreshold;
            public int skipOfferIncreaseCount;
            public int skipRewardAfterYNotPressed;
            public int skipsReward;
            public int continueButtonDelayMilliseconds;
        }

        public class XPSystemSettings
        {
            public float xpModifier;
        }

        public class TutorialSettings
        {
            public int timeLimit;
            public int numGuesses;
        }
    }

    public class WordPacks
    {
        public Pack[] packs;

        public class Pack
        {
            public string inventoryItemCode;
            public string[] constantNames;
        }
    }
}
