/*
 * Checks the main menu scene: restoring the save from PlayerPrefs at start, achievement
 * thresholds, where the menu goes when it reloads after a fight, the top workshop with its
 * purchase dialog, part customisation with gain and loss previews, and the back button's states.
 * Each test boots with its own PlayerPrefs. The keys Bladeo, Blades, Bladeb and Bladec, each
 * followed by a top index, hold that top's ownership, spinner, body and collider, and MapN marks
 * map N as bought. BackToMenu reloads scene 0 so that the menu's start routing runs against
 * GameManager values set by hand.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Marks all six tops (Bladeo0 to Bladeo5) and all five maps (Map1 to Map5) as owned, then
    /// appends any extra keys passed in.
    /// </summary>
    static (string, int)[] AllOwned(params (string, int)[] more)
    {
        return Enumerable.Range(0, 6).Select(i => ("Bladeo" + i, 1)).Concat(Enumerable.Range(1, 5).Select(i => ("Map" + i, 1))).Concat(more).ToArray();
    }

    [Fact]
    public void MenuStartRestoresTheSave()
    {
        Play.Boot(("Money", 1234), ("Bladeo0", 1), ("Bladeo3", 1), ("Blades3", 2), ("Bladeb3", 1), ("Bladec3", 3), ("Map1", 1), ("Map4", 1));
        Assert.Equal("1234", Play.Text("Canvas/Arcade/Money"));
        Assert.Equal("1234", Play.Text("Canvas/Map/Money"));
        Blade b = Play.Workshop.mBlades[3];
        // Blades3 = 2, Bladeb3 = 1 and Bladec3 = 3 come back as spinner 2, body 1 and collider 3.
        // Top 2 had no key, so it stays unbought.
        Assert.Equal((1, 2, 1, 3), (b.purchased, b.spinner, b.body, b.collider));
        Assert.Equal(0, Play.Workshop.mBlades[2].purchased);
        // Map1 and Map4 fill indexes 0 and 3, so map N is stored at index N - 1.
        Assert.Equal(new[] { 1, 0, 0, 1, 0 }, Play.Get<MapController>("Canvas/Map").purchasedMaps);
        Assert.False(Play.Active("Canvas/Black"));
        Assert.True(Play.Active("Canvas/Image"));
        Assert.True(Play.Active("Canvas/Menu"));
    }

    [Fact]
    public void AchievementsUnlockAtTheirThresholds()
    {
        // With everything owned, ArenaVictory 20 and TourVictory 1, achievements 1, 2, 3 and 5 are
        // reported and 4 is not. The second boot owns one top and one map, with ArenaVictory 21
        // and TourVictory 5, and reports only 4. Their thresholds therefore lie between those two
        // sets of values.
        Play.Boot(AllOwned(("Money", 1), ("ArenaVictory", 20), ("TourVictory", 1)));
        string shown = Play.Do("press Canvas/Menu/Achievements");
        foreach (string id in new[] { GameIds.Achiev1, GameIds.Achiev2, GameIds.Achiev3, GameIds.Achiev5 }) Assert.Contains(id, shown);
        Assert.DoesNotContain(GameIds.Achiev4, shown);

        Play.Boot(("Money", 1), ("Bladeo0", 1), ("Map1", 1), ("ArenaVictory", 21), ("TourVictory", 5));
        shown = Play.Do("press Canvas/Menu/Achievements");
        Assert.Contains(GameIds.Achiev4, shown);
        foreach (string id in new[] { GameIds.Achiev1, GameIds.Achiev2, GameIds.Achiev3, GameIds.Achiev5 }) Assert.DoesNotContain(id, shown);
    }

    static void BackToMenu()
    {
        // Scene 0 is the menu. The 0.2 s wait lets its start code read the GameManager values that
        // were set just before.
        SceneManager.LoadScene(0);
        Play.Do("wait 0.2");
    }

    [Fact]
    public void MenuRoutesAfterAFight()
    {
        Play.Boot();
        Play.Do("press Canvas/Menu/Tournament", "press Canvas/Arcade/Fight");
        // A positive tournamentVictories sends the reloaded menu straight to the bracket, with the
        // intro, black and touch panels hidden.
        GameManager.instance.tournamentVictories = 1;
        BackToMenu();
        Assert.True(Play.Active("Canvas/Tournament"));
        Assert.False(Play.Active("Canvas/Image") || Play.Active("Canvas/Black") || Play.Active("Canvas/TouchScreen"));

        // A value of -1 marks a lost tournament. The menu then clears the bracket, resets the
        // counter to 0 and sets arenaType back to true.
        GameManager.instance.tournamentVictories = -1;
        BackToMenu();
        Assert.Empty(GameManager.instance.mTournamentBlades);
        Assert.Equal(0, GameManager.instance.tournamentVictories);
        Assert.True(GameManager.instance.arenaType);
        Assert.False(Play.Active("Canvas/Tournament") || Play.Active("Canvas/Black"));

        // nextFight skips the menu and opens the versus screen, and the arena exists 4 s later.
        GameManager.instance.nextFight = true;
        BackToMenu();
        Assert.True(Play.Active("Canvas/VS"));
        Assert.False(Play.Active("Canvas/Black"));
        Play.Do("wait 4");
        Assert.NotNull(GameObject.Find("Arenas"));
    }

    [Fact]
    public void WorkshopSwitchesAndShowsTops()
    {
        Play.Boot();
        Play.Do("press Canvas/Menu/Arena");
        BladeWorkshop w = Play.Workshop;
        Assert.Equal("Viper", Play.Text("Canvas/Arcade/Title"));
        // The attack bar fills to (1 + the summed Attack of body 0, spinner 0 and collider 0) /
        // 10, compared to three decimal places.
        int attack = 1 + new[] { w.mBody[0], w.mSpinner[0], w.mCollider[0] }.Sum(p => p.GetComponent<PartStats>().Attack);
        Assert.Equal(attack / 10f, Play.Fill("Canvas/Arcade/Stats/Bar0"), 3);
        // The selected top's preview is built under SelectedBlade, with body 0 two levels down.
        Assert.Same(w.mBody[0], w.SelectedBlade.GetChild(0).GetChild(0));
        Assert.True(Play.Interactable("Canvas/Arcade/Fight"));
        Assert.False(Play.Active("Canvas/Arcade/Buy"));

        // Prev from the first top wraps round to the last one, which is not owned. Fight is
        // disabled and the buy dialog asks for 6000.
        Play.Do("press Canvas/Arcade/Prev");
        Assert.Equal("Demon", Play.Text("Canvas/Arcade/Title"));
        Assert.False(Play.Interactable("Canvas/Arcade/Fight"));
        Assert.True(Play.Active("Canvas/Arcade/Buy"));
        Assert.Equal("You want to purchase the Demon for 6000 ?", Play.Text("Canvas/Arcade/Buy/Question"));
        // The preview for that top uses collider 5.
        Assert.Same(w.mCollider[5], w.colliderBlade);

        Play.Do("press Canvas/Arcade/Next");
        Assert.Equal("Viper", Play.Text("Canvas/Arcade/Title"));
    }

    [Fact]
    public void BuyingATopWithEnoughMoney()
    {
        // Top 1 costs 2000, so 2500 leaves 500, both in the save and on the money label.
        Play.Boot(("Money", 2500), ("Bladeo0", 1));
        Play.Do("press Canvas/Menu/Arena", "press Canvas/Arcade/Next", "press Canvas/Arcade/Buy/Yes");
        Assert.Equal(1, PlayerPrefs.GetInt("Bladeo1"));
        Assert.Equal(500, PlayerPrefs.GetInt("Money"));
        Assert.Equal("500", Play.Text("Canvas/Arcade/Money"));
        Assert.True(Play.Interactable("Canvas/Arcade/Fight"));
        Assert.False(Play.Active("Canvas/Arcade/Buy"));
    }

    [Fact]
    public void HavingExactlyThePriceShowsTheNoMoneyMessageForTwoSeconds()
    {
        // Exactly 2000 is refused, so the purchase needs more than the price. The no-money message
        // is still up at 1.9 s and gone by 2.1 s, and nothing is charged or marked as owned.
        Play.Boot(("Money", 2000), ("Bladeo0", 1));
        Play.Do("press Canvas/Menu/Arena", "press Canvas/Arcade/Next", "press Canvas/Arcade/Buy/Yes");
        Assert.True(Play.Active("Canvas/Arcade/Buy/NoMoney"));
        Play.Do("wait 1.9");
        Assert.True(Play.Active("Canvas/Arcade/Buy/NoMoney"));
        Play.Do("wait 0.2");
        Assert.False(Play.Active("Canvas/Arcade/Buy/NoMoney"));
        Assert.Equal(2000, PlayerPrefs.GetInt("Money"));
        Assert.Equal(0, PlayerPrefs.GetInt("Bladeo1"));
        Assert.False(Play.Interactable("Canvas/Arcade/Fight"));
    }

    [Fact]
    public void CustomisingPreviewsTotalsAndAllowsSaveOnlyForOwnedParts()
    {
        Play.Boot(("Money", 1), ("Bladeo0", 1), ("Bladeo1", 1));
        Play.Do("press Canvas/Menu/Arena", "press Canvas/Arcade/Customize");
        Assert.True(Play.Active("Canvas/Config"));
        Assert.False(Play.Active("Canvas/Arcade"));
        Assert.Equal("Viper", Play.Text("Canvas/Config/Title"));
        // Totals of body 0, collider 0 and spinner 0, each from 1: attack 4, defence 4.
        Assert.Equal(0.4f, Play.Fill("Canvas/Config/Stats/Main/Bar0"), 3);
        Assert.True(Play.Interactable("Canvas/Config/Save"));

        // Spinner 1 raises attack to 5 (a gain preview) and lowers defence to 2 (a loss preview).
        Play.Do("press Canvas/Config/SpinnerRight");
        Assert.True(Play.Interactable("Canvas/Config/Save"));
        // For a gain, the main bar keeps the saved 0.4 and the gain bar shows the new 0.5. For a
        // loss, the main bar drops to the new 0.2 and the loss bar keeps the old 0.4 behind it.
        Assert.Equal((0.4f, 0.5f), (Play.Fill("Canvas/Config/Stats/Main/Bar0"), Play.Fill("Canvas/Config/Stats/Gain/Bar0")));
        Assert.True(Play.Active("Canvas/Config/Stats/Gain/Bar0"));
        Assert.Equal((0.2f, 0.4f), (Play.Fill("Canvas/Config/Stats/Main/Bar2"), Play.Fill("Canvas/Config/Stats/Loss/Bar2")));
        Assert.True(Play.Active("Canvas/Config/Stats/Loss/Bar2") && !Play.Active("Canvas/Config/Stats/Gain/Bar2"));

        // With only tops 0 and 1 owned, spinner 2 cannot be saved.
        Play.Do("press Canvas/Config/SpinnerRight");
        Assert.False(Play.Interactable("Canvas/Config/Save"));
        // Three presses to the left from spinner 2 go to 1, then 0, then wrap to the last spinner,
        // 5, which cannot be saved either.
        Play.Do("press Canvas/Config/SpinnerLeft", "press Canvas/Config/SpinnerLeft", "press Canvas/Config/SpinnerLeft");
        Assert.Same(Play.Workshop.mSpinner[5], Play.Get<BladeConfig>("Canvas/Config").mSpinnerSelector.GetChild(0));
        Assert.False(Play.Interactable("Canvas/Config/Save"));
        // Body 1 appears in the body selector, and Save stays off because spinner 5 is still
        // chosen.
        Play.Do("press Canvas/Config/BodyRight");
        Assert.Same(Play.Workshop.mBody[1], Play.Get<BladeConfig>("Canvas/Config").mBodySelector.GetChild(0));
        // Body 1 and spinner 4 each add 1 attack: the preview keeps both changes.
        Play.Do("press Canvas/Config/SpinnerLeft");
        Assert.Equal(0.5f, Play.Fill("Canvas/Config/Stats/Gain/Bar0"), 3);
    }

    [Fact]
    public void SaveKeepsTheChoiceAndBackRestoresTheTop()
    {
        Play.Boot(("Money", 1), ("Bladeo0", 1), ("Bladeo1", 1));
        Play.Do("press Canvas/Menu/Arena", "press Canvas/Arcade/Customize", "press Canvas/Config/SpinnerRight", "press Canvas/Config/Save");
        BladeWorkshop w = Play.Workshop;
        Assert.Equal(1, w.mBlades[0].spinner);
        // Save writes the spinner both to the blade and to the Blades0 key, returns to the arcade,
        // and rebuilds the preview with spinner 1 under body 0.
        Assert.Equal(1, PlayerPrefs.GetInt("Blades0"));
        Assert.True(Play.Active("Canvas/Arcade") && !Play.Active("Canvas/Config"));
        Assert.Same(w.mSpinner[1], w.mBody[0].GetChild(0).GetChild(0));

        // Back discards the unsaved body change: body 0 stays in memory, in Bladeb0, and in the
        // restored, active preview.
        Play.Do("press Canvas/Arcade/Customize", "press Canvas/Config/BodyRight", "press Canvas/Config/Back");
        Assert.Equal(0, w.mBlades[0].body);
        Assert.Equal(0, PlayerPrefs.GetInt("Bladeb0"));
        Assert.True(Play.Active("Canvas/Arcade") && !Play.Active("Canvas/Config"));
        Assert.Same(w.mBody[0], w.SelectedBlade.GetChild(0).GetChild(0));
        Assert.True(w.mBody[0].gameObject.activeInHierarchy);
        Play.Do("press Canvas/Arcade/Customize");
        // Reopening the config after Back shows no gain or loss bar for any of the five stats.
        Assert.DoesNotContain(new[] { "Gain", "Loss" }.SelectMany(k => Enumerable.Range(0, 5).Select(i => "Canvas/Config/Stats/" + k + "/Bar" + i)), Play.Active);
    }

    [Fact]
    public void BackStepsThroughEachStateAlsoOnEscapeAndJ()
    {
        Play.Boot();
        MainMenu menu = Play.Get<MainMenu>("Canvas");
        // Escape acts as the Back button, so from the arcade it returns to the menu.
        Play.Do("press Canvas/Menu/Arena", "key Escape");
        Assert.True(Play.Active("Canvas/Menu") && !Play.Active("Canvas/Arcade"));

        // J does the same. Leaving the config this way leaves backState at 0.
        Play.Do("press Canvas/Menu/Arena", "press Canvas/Arcade/Customize", "key J");
        Assert.True(Play.Active("Canvas/Arcade") && !Play.Active("Canvas/Config"));
        Assert.Equal(0, menu.backState);

        // With VS shown by hand and backState set to 1, Back only hides VS and sets the state to
        // 0.
        Commands.Find("Canvas/VS").gameObject.SetActive(true);
        menu.SetBackButton(1);
        Play.Do("press Canvas/Arcade/Back");
        Assert.True(Play.Active("Canvas/Arcade") && !Play.Active("Canvas/VS"));
        Assert.Equal(0, menu.backState);

        // In tournament mode, leaving the config leaves backState at 3. The next Escape goes from
        // the arcade to the menu and sets the state to -1.
        Play.Do("press Canvas/Arcade/Back", "press Canvas/Menu/Tournament", "press Canvas/Arcade/Customize", "key Escape");
        Assert.Equal(3, menu.backState);
        Play.Do("key Escape");
        Assert.True(Play.Active("Canvas/Menu") && !Play.Active("Canvas/Arcade"));
        Assert.Equal(-1, menu.backState);

        // Back from the tournament panel drops the drawn bracket and returns to the menu.
        Play.Do("press Canvas/Menu/Tournament", "press Canvas/Arcade/Fight", "press Canvas/Tournament/Back");
        Assert.Empty(GameManager.instance.mTournamentBlades);
        Assert.True(Play.Active("Canvas/Menu"));
        Assert.Equal(-1, menu.backState);
    }
}
