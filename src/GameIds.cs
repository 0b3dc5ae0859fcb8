/*
 * Holds the leaderboard, achievement and ad unit identifiers as static strings in one place. Other
 * code reads them without creating an instance, and any of them can be changed at runtime.
 */
using UnityEngine;


public class GameIds
{
    public static string LeaderBoard = "YOUR_LEADERBOARD_ID";
    public static string LeaderBoard2 = "YOUR_LEADERBOARD_2_ID";

    public static string Achiev1 = "YOUR_ACHIEVEMENT_1_ID";
    public static string Achiev2 = "YOUR_ACHIEVEMENT_2_ID";
    public static string Achiev3 = "YOUR_ACHIEVEMENT_3_ID";
    public static string Achiev4 = "YOUR_ACHIEVEMENT_4_ID";
    public static string Achiev5 = "YOUR_ACHIEVEMENT_5_ID";

    public static string AdmobBanner = "YOUR_ADMOB_BANNER_UNIT_ID";
    public static string Admob2 = "YOUR_ADMOB_UNIT_2_ID";
}
