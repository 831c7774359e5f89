public static class AudioClips
{
    public const string CLOCK_TICK = "clock_tick";
    public const string TIME_UP = "time_up";
    public const string TIME_UP2 = "time_up2";
    public const string COUNT_DOWN = "count_down";
    public const string WORDS_IN = "words_in";
    public const string WORDS_TO_BOARD = "words_to_board";
    public const string BOT_NOTIFICATION0 = "bot_notification0";
    public const string BOT_NOTIFICATION1 = "bot_notification1";
    public const string BOT_NOTIFICATION2 = "bot_notification2";
    public const string FANFARE = "fanfare";
    public const string AUDIO_SFX_CONFIRM = "sfx_confirm";
    public const string MENU_MUSIC = "menu_music";
}
