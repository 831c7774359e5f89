/// <summary>
/// The first-play tutorial's A/B groups: both halves, only the word task, or only the two-word task.
/// </summary>
public class FTUEAB
{
    public enum FTUEGroupType
    {
        INTERACTIVE_BOTH_HALVES,
        INTERACTIVE_FIRST_HALF,
        INTERACTIVE_SECOND_HALF
    }

    public class FTUEGroup
    {
        public FTUEGroupType scheme;

        public FTUEGroup(FTUEGroupType _scheme)
        {
            scheme = _scheme;
        }
    }

    public static readonly FTUEGroup[] GROUPS = {
        new FTUEGroup(FTUEGroupType.INTERACTIVE_BOTH_HALVES),
        new FTUEGroup(FTUEGroupType.INTERACTIVE_FIRST_HALF),
        new FTUEGroup(FTUEGroupType.INTERACTIVE_SECOND_HALF)
    };
}
