using UnityEngine;

/// <summary>
/// Match state shared across scenes: the game mode and the player ids of the online room.
/// </summary>
public class GameInfo
{
    // Offline is first so that it is the default. Bot is the same mode under the name the skill
    // buttons test.
    public enum GameMode
    {
        Offline,
        Bot = Offline,
        OfflineMode,
        PvPMode,
        Player4Mode,
        TRAINING
    }

    public static GameMode gGameMode;

    public static int roomCreatorPlayerId;
    public static int MyPlayerID;

    /// <summary>
    /// The saved player name. The first call makes one of "Player" and four random digits and
    /// saves it.
    /// </summary>
    public static string GetPlayerName()
    {
        if (!PlayerPrefs.HasKey("PlayerName"))
        {
            PlayerPrefs.SetString("PlayerName", "Player" + Random.Range(1000, 10000));
        }
        return PlayerPrefs.GetString("PlayerName");
    }
}
