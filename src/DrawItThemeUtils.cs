using Core.Utils;

public class DrawItThemeUtils
{
    public static readonly DrawItThemeUtils Instance = new DrawItThemeUtils();

    /// <summary>
    /// The character whose clientID is saved as EQUIPPED_CHARACTER, or null when none is equipped.
    /// </summary>
    public CharacterThemeAccessor GetCurrentlyEquippedCharacter()
    {
        string clientID = SaveDataManager.GetString("EQUIPPED_CHARACTER", string.Empty);
        return InventoryItemThemeManager.Instance.GetItemInformation(clientID) as CharacterThemeAccessor;
    }
}
