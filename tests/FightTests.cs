/*
 * Drives whole fights through the Play helper and checks what they leave behind: the versus
 * screen, the arena and tops that get spawned, ring-outs and health loss that end a fight, the
 * money and PlayerPrefs counters each result writes, skills and energy, and the tournament
 * bracket. Each test calls Play.Boot first, so PlayerPrefs set before a fight act as the save for
 * that run. On a fresh boot the money is 300. A win adds 150, a loss adds 50, and three tournament
 * wins add 1500 more.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FightTests
{
    /// <summary>
    /// Adds up one stat over a blade's body, spinner and collider prefabs, looking each one up by
    /// index in the GameManager part lists. The tests compare this sum with the stat that a spawned
    /// top carries.
    /// </summary>
    static int Sum(System.Func<PartStats, int> stat, Blade b)
    {
        GameManager gm = GameManager.instance;
        return stat(gm.mBodys[b.body].GetComponent<PartStats>()) + stat(gm.mSpinners[b.spinner].GetComponent<PartStats>()) + stat(gm.mColliders[b.collider].GetComponent<PartStats>());
    }

    [Fact]
    public void ArenaFightShowsTheVersusScreenThenTheFight()
    {
        Play.Boot();
        // Arena 2 picks the opponent that is named and spawned below. Every save key not set here
        // is empty after Boot.
        PlayerPrefs.SetInt("Arena", 2);
        Play.Do("press Canvas/Menu/Arena", "press Canvas/Arcade/Fight", "wait 0.2");
        // 0.2 s after Fight the versus screen is up. The arena only exists after the 4.3 s wait
        // below.
        Assert.True(Play.Active("Canvas/VS"));
        Assert.Equal(("Viper", "Cat V2"), (Play.Text("Canvas/VS/PlayerName"), Play.Text("Canvas/VS/EnemyName")));
        MainMenu menu = Play.Get<MainMenu>("Canvas");
        // The versus screen parents entry 0 of spiritList under pin and entry 2 of spiritListB
        // under pinb for this player and this arena's opponent.
        Assert.Same(menu.pin, menu.spiritList[0].parent);
        Assert.Same(menu.pinb, menu.spiritListB[2].parent);

        Play.Do("wait 4.3");
        Transform arenas = GameObject.Find("Arenas").transform;
        Assert.Equal(1, arenas.childCount);
        Assert.Equal("Arena2", arenas.GetChild(0).name);
        var (player, enemy) = Play.Tops();
        Assert.Equal("Player", player.name);
        Assert.NotEqual(player.transform.position, enemy.transform.position);
        Transform spawns = arenas.GetChild(0).GetChild(0);
        // A top counts as standing on a spawn point when its x and z distances to the point add up
        // to less than 0.5. Height is left out of the check.
        foreach (BladeController top in new[] { player, enemy })
            Assert.Contains(spawns.Cast<Transform>(), s => System.Math.Abs(s.position.x - top.transform.position.x) + System.Math.Abs(s.position.z - top.transform.position.z) < 0.5f);
        // Stats on the spawned tops are the sums of their three parts. mBlades[1] is the
        // opponent's blade and mBlades[0] is the player's.
        Assert.Equal(Sum(p => p.Attack, GameManager.instance.mBlades[1]), enemy.Attack);
        Assert.Equal(Sum(p => p.Weight, GameManager.instance.mBlades[0]), player.Weight);
        Assert.Contains("Ads: banner shown", Play.Log);
    }

    [Fact]
    public void ARingOutWinPaysAndGoesStraightToTheNextOpponent()
    {
        Play.Boot();
        var (player, enemy) = Play.ArenaFight();
        Play.PushOff(enemy);
        // A win offers Next and hides Menu. The save then shows 300 + 150 = 450 money, and both
        // Arena and ArenaVictory have risen from 0 to 1.
        Assert.True(Play.Active("Canvas/Result/Next") && !Play.Active("Canvas/Result/Menu"));
        Assert.Equal("You Win", Play.Text("Canvas/Result/Message"));
        Assert.Equal((450, 1, 1), (PlayerPrefs.GetInt("Money"), PlayerPrefs.GetInt("Arena"), PlayerPrefs.GetInt("ArenaVictory")));
        Assert.Contains("Ads: interstitial shown", Play.Log);
        // Searching only the log after the last shown interstitial checks that a new interstitial
        // is loaded after one has been shown.
        Assert.Contains("Ads: interstitial YOUR_ADMOB_UNIT_2_ID loaded", Play.Log.Substring(Play.Log.LastIndexOf("interstitial shown")));

        // Next skips the menu. The versus screen comes back with the opponent for Arena 1, and the
        // fight after it spawns that blade, with exactly two tops under Blades.
        Play.Do("press Canvas/Result/Next", "wait 0.3");
        Assert.True(Play.Active("Canvas/VS"));
        Assert.Equal("Thorn V1", Play.Text("Canvas/VS/EnemyName"));
        Play.Do("wait 4.5");
        Assert.Equal("Thorn V1", GameManager.instance.mBlades[1].name);
        Assert.Equal(2, GameObject.Find("Blades").transform.childCount);
    }

    [Fact]
    public void ALossPaysFiftyAndResetsTheArenaStreak()
    {
        Play.Boot();
        // Starting from Arena 3 shows that a loss sets both Arena and ArenaVictory back to 0 and
        // pays 300 + 50 = 350.
        PlayerPrefs.SetInt("Arena", 3);
        var (player, enemy) = Play.ArenaFight();
        Play.PushOff(player);
        Assert.Equal("You Lose", Play.Text("Canvas/Result/Message"));
        Assert.True(Play.Active("Canvas/Result/Menu") && !Play.Active("Canvas/Result/Next"));
        Assert.Equal((350, 0, 0), (PlayerPrefs.GetInt("Money"), PlayerPrefs.GetInt("Arena"), PlayerPrefs.GetInt("ArenaVictory")));
        Play.Do("press Canvas/Result/Menu", "wait 0.5");
        Assert.True(Play.Active("Canvas/Menu"));
        Assert.False(Play.Active("Canvas/VS"));
    }

    [Fact]
    public void ADecidedFightStaysDecidedAndTheNextOnlineMatchStillEnds()
    {
        Play.Boot();
        var (player, enemy) = Play.ArenaFight();
        // Pushing the opponent off after the player has already lost must leave the first result
        // in place: still a loss, with 350 money and Arena 0.
        Play.PushOff(player);
        Play.PushOff(enemy);
        Assert.Equal("You Lose", Play.Text("Canvas/Result/Message"));
        Assert.Equal((350, 0), (PlayerPrefs.GetInt("Money"), PlayerPrefs.GetInt("Arena")));

        // After that decided fight, an online match with a joined peer must still reach the result
        // screen when the local top goes off.
        Play.Do("press Canvas/Result/Menu", "wait 0.5", "press Canvas/Menu/Multiplayer", "wait 1", "peer join Bob", "wait 0.5");
        Play.PushOff(GameObject.FindGameObjectWithTag("Player").GetComponent<BladeController>());
        Assert.True(Play.Active("Canvas/Result"));
    }

    [Fact]
    public void ContactsDamageBothTopsThenHealthZeroEndsTheFight()
    {
        Play.Boot();
        var (player, enemy) = Play.ArenaFight();
        // The opponent starts 3.1 units away on x and is sent toward the player at 20 units/s.
        // After 0.1 s both tops have lost health, the player is in closeup, and the first effect
        // under Effects is switched on.
        player.transform.position = new Vector3(0, 1, 0);
        enemy.transform.position = new Vector3(3.1f, 1, 0);
        enemy.GetComponent<Rigidbody>().velocity = new Vector3(-20, 0, 0);
        Play.Do("wait 0.1");
        Assert.True(player.health < 100 && enemy.health < 100);
        Assert.True(player.closeup);
        Assert.True(GameObject.Find("Effects").transform.GetChild(0).gameObject.activeSelf);
        float health = player.health;
        // SetHealth takes a change, not a value: with no shield up, -5 lowers health by exactly 5.
        player.SetHealth(-5);
        Assert.Equal(health - 5, player.health);

        // Dropping below zero ends the fight at once, without a wait, and deactivates the beaten
        // top.
        enemy.SetHealth(-200);
        Assert.Equal("You Win", Play.Text("Canvas/Result/Message"));
        Assert.False(enemy.gameObject.activeSelf);
    }

    [Fact]
    public void TiltDrivesThePlayerAndTheOpponentEndsUpChasing()
    {
        Play.Boot();
        var (player, enemy) = Play.ArenaFight();
        Vector3 start = player.transform.position;
        // Tilt 0 0.2 moves the player more than 0.1 along +z in 0.3 s while x barely changes. The
        // tilt is then zeroed so that only the opponent moves.
        Play.Do("tilt 0 0.2", "wait 0.3");
        Assert.True(player.transform.position.z > start.z + 0.1f);
        Assert.True(System.Math.Abs(player.transform.position.x - start.x) < 0.01f);
        Play.Do("tilt 0 0");
        MovementScript ai = enemy.GetComponent<MovementScript>();
        Vector3 before = enemy.transform.position;
        // Polls in 0.02 s steps, at most 400 of them (8 s), until the opponent's MovementScript
        // has picked a target. That target must be the player's transform.
        for (int i = 0; i < 400 && ai.enemy == null; i++) Play.Do("wait 0.02");
        Assert.NotEqual(before, enemy.transform.position);
        Assert.Same(player.transform, ai.enemy);
    }

    [Fact]
    public void RestingInTheFlipZoneEndsTheFight()
    {
        Play.Boot();
        var (player, enemy) = Play.ArenaFight();
        // The point (12, 1, 12) lies in the flip zone. After 0.5 s there the fight is still on,
        // and after 1 s it has ended.
        player.transform.position = new Vector3(12, 1, 12);
        Play.Do("wait 0.5");
        Assert.False(Play.Active("Canvas/Result"));
        Play.Do("wait 0.5");
        Assert.Equal("You Win", Play.Text("Canvas/Result/Message"));
    }

    [Fact]
    public void SkillsStunBurnAndShield()
    {
        Play.Boot();
        var (player, enemy) = Play.ArenaFight();
        // Energy is set by hand so the skills can be afforded. The 0.02 s wait lets the buttons
        // update before Stun is pressed.
        player.energy = 100;
        Play.Do("wait 0.02", "press Canvas/Stun");
        MovementScript ai = enemy.GetComponent<MovementScript>();
        Assert.True(ai.isStunned);
        // A stunned opponent has speed 0.
        Assert.Equal(0, ai.speed);
        Play.Do("press Canvas/Fireball", "wait 0.5");
        // After the stun and the fireball, energy has gone from 100 to 20, so the two skills cost
        // 80 together. The fireball took the opponent from 100 to 84 health.
        Assert.Equal(84, enemy.health);
        Assert.Equal(20, player.energy);
        Assert.False(Play.Interactable("Canvas/Shield"));

        player.energy = 100;
        Play.Do("wait 0.02", "press Canvas/Shield");
        Assert.True(player.shielded);
        // With the shield up, a -10 change costs only 5, so health reads 95.
        player.SetHealth(-10);
        Assert.Equal(95, player.health);
        // The shield is gone within 2 s of being raised. By 0.5 s after that, the stun from the
        // start of the test has also run out.
        Play.Do("wait 2");
        Assert.False(player.shielded);
        Play.Do("wait 0.5");
        Assert.False(ai.isStunned);
    }

    [Fact]
    public void EnergyRefillsByBurstAndEnablesSkillsAboveTheirCosts()
    {
        Play.Boot();
        var (player, enemy) = Play.ArenaFight();
        Play.Do("wait 0.02");
        // A fight starts with 30 energy, which is enough for Shield but not for Fireball or Stun.
        Assert.Equal(30, player.energy);
        Assert.Equal((false, false, true), (Play.Interactable("Canvas/Fireball"), Play.Interactable("Canvas/Stun"), Play.Interactable("Canvas/Shield")));
        Play.Do("wait 2");
        // Within 2 s, energy rises by one burst: the summed Burst of the player's three parts.
        Assert.Equal(30 + Sum(p => p.Burst, GameManager.instance.mBlades[0]), player.energy);
        player.energy = 50;
        Play.Do("wait 0.02");
        // At 50 energy Fireball becomes usable, while Stun still is not.
        Assert.Equal((true, false, true), (Play.Interactable("Canvas/Fireball"), Play.Interactable("Canvas/Stun"), Play.Interactable("Canvas/Shield")));
    }

    [Fact]
    public void InTrainingTheOpponentFiresEveryTenSeconds()
    {
        Play.Boot();
        Play.Do("press Canvas/Menu/Arena");
        // The mode is switched to training between the Arena and Fight presses, so this fight runs
        // in training.
        GameInfo.gGameMode = GameInfo.GameMode.TRAINING;
        Play.Do("press Canvas/Arcade/Fight", "wait 4.5");
        var (player, enemy) = Play.Tops();
        // A stunned opponent does not move, so any damage to the player comes from its shot. No
        // shot is logged by 9.5 s, and one is logged by 10.1 s.
        enemy.GetComponent<MovementScript>().isStunned = true;
        Play.Do("wait 9.5");
        Assert.DoesNotContain("Shot", Play.Log);
        Play.Do("wait 0.6");
        Assert.Contains("Shot", Play.Log);
        Assert.True(player.health < 100);
    }

    [Fact]
    public void ATournamentAfterMultiplayerStillUsesTheOfflineSkills()
    {
        Play.Boot();
        // Opening multiplayer and backing out of it first checks that the offline skills still
        // work afterwards: Stun must still stun the opponent, and nothing may log an error.
        Play.Do("press Canvas/Menu/Multiplayer", "wait 1", "press LoadingCanvas/Back", "wait 0.1");
        Play.Do("press Canvas/Menu/Tournament", "press Canvas/Arcade/Fight", "press Canvas/Tournament/Fight", "wait 3");
        var (player, enemy) = Play.Tops();
        player.energy = 100;
        Play.Do("wait 0.02", "press Canvas/Stun");
        Assert.True(enemy.GetComponent<MovementScript>().isStunned);
        Assert.DoesNotContain("Error", Play.Log);
    }

    [Fact]
    public void TournamentDrawsSevenOpponentsAndShowsTheBracket()
    {
        Play.Boot();
        Play.Do("press Canvas/Menu/Tournament", "press Canvas/Arcade/Fight");
        // The bracket holds seven distinct blades. Slot 0 shows the player's top in green, and
        // slots 1 to 7 list the bracket in its stored order.
        Assert.True(Play.Active("Canvas/Tournament") && !Play.Active("Canvas/Arcade"));
        Assert.Equal(7, GameManager.instance.mTournamentBlades.Distinct().Count());
        Assert.Equal("Viper", Play.Text("Canvas/Tournament/Slot0"));
        Assert.Equal(Color.green.ToString(), Play.Get<UnityEngine.UI.Text>("Canvas/Tournament/Slot0").color.ToString());
        string[] names = Enumerable.Range(1, 7).Select(i => Play.Text("Canvas/Tournament/Slot" + i)).ToArray();
        Assert.Equal(GameManager.instance.mTournamentBlades.Select(b => b.name), names);
    }

    /// <summary>
    /// Counts the bracket entries marked as eliminated.
    /// </summary>
    static int Eliminated { get { return GameManager.instance.mTournamentBlades.Count(b => b.eliminated); } }

    /// <summary>
    /// Wins one tournament round: fight, ring out the opponent, then press Next to return to the
    /// bracket.
    /// </summary>
    static void WinRound()
    {
        Play.Do("press Canvas/Tournament/Fight", "wait 3");
        Play.PushOff(Play.Tops().enemy);
        Play.Do("press Canvas/Result/Next", "wait 0.3");
    }

    [Fact]
    public void ThreeTournamentWinsPay1500AndCountATournamentWin()
    {
        Play.Boot();
        Play.Do("press Canvas/Menu/Tournament", "press Canvas/Arcade/Fight");
        var bracket = GameManager.instance.mTournamentBlades.ToList();
        WinRound();
        // A round eliminates four blades: the player's opponent at index 0 and one blade of each
        // pair (1,2), (3,4) and (5,6). The XOR is true only when exactly one blade of a pair is
        // out, so the count is 3 and 3 / 3 = 1. Any smaller count gives 0 under integer division.
        Assert.Equal(4, Eliminated);
        Assert.True(bracket[0].eliminated);
        Assert.Equal(1, new[] { 1, 3, 5 }.Count(i => bracket[i].eliminated ^ bracket[i + 1].eliminated) / 3);
        Assert.True(Play.Active("Canvas/Tournament"));
        // An eliminated blade's slot turns red.
        Assert.Equal(Color.red.ToString(), Play.Get<UnityEngine.UI.Text>("Canvas/Tournament/Slot1").color.ToString());
        WinRound();
        Assert.Equal(6, Eliminated);
        WinRound();
        Assert.Empty(GameManager.instance.mTournamentBlades);
        // Three wins pay 300 + 3 × 150 + 1500 = 2250 and count one TourVictory. They also empty
        // the bracket and reset the in-memory victory counter to 0.
        Assert.Equal(300 + 3 * 150 + 1500, PlayerPrefs.GetInt("Money"));
        Assert.Equal(1, PlayerPrefs.GetInt("TourVictory"));
        Assert.Equal(0, GameManager.instance.tournamentVictories);
        Assert.False(Play.Active("Canvas/Tournament"));
    }

    [Fact]
    public void ATournamentLossCancelsTheTournament()
    {
        Play.Boot();
        Play.Do("press Canvas/Menu/Tournament", "press Canvas/Arcade/Fight", "press Canvas/Tournament/Fight", "wait 3");
        Play.PushOff(Play.Tops().player);
        // A tournament loss sets the counter to -1. Only returning to the menu clears the bracket
        // and hides the panel, and the loss pays 50 like any other loss.
        Assert.Equal(-1, GameManager.instance.tournamentVictories);
        Play.Do("press Canvas/Result/Menu", "wait 0.3");
        Assert.Empty(GameManager.instance.mTournamentBlades);
        Assert.False(Play.Active("Canvas/Tournament"));
        Assert.Equal(350, PlayerPrefs.GetInt("Money"));
        Assert.Equal(0, PlayerPrefs.GetInt("TourVictory"));
    }
}
