/*
 * Runs the online flow against scripted peers: matchmaking into a new or an existing room,
 * numbering the players and loading the match scene, leaving from the loading screen, and a match
 * in which the local and remote tops exchange poses and skill RPCs. Peer commands given to the
 * Play host act as the other clients. They join, open or close rooms, set properties and send
 * RPCs, and the checks read PhotonNetwork and SceneManager state afterwards.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OnlineTests
{
    [Fact]
    public void MatchmakingCreatesARoomNumbersThePlayersAndLoadsTheMatch()
    {
        Play.Boot();
        // Multiplayer loads the Loading scene on top of Menu and makes it the active scene. It
        // switches to PvP mode and, with no room listed, creates SlitheryRoom as master.
        Play.Do("press Canvas/Menu/Multiplayer", "wait 1");
        Assert.True(SceneManager.GetSceneByName("Loading").isLoaded && SceneManager.GetSceneByName("Menu").isLoaded);
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        Assert.Equal(GameInfo.GameMode.PvPMode, GameInfo.gGameMode);
        Assert.Equal("SlitheryRoom", PhotonNetwork.room.name);
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.StartsWith("Player", PhotonNetwork.player.name);

        // Once a second player joins, the players are numbered 0 and 1, the room is closed, and
        // game1on1 replaces both menu scenes.
        Play.Do("peer join Bob", "wait 0.1");
        Assert.Equal(new object[] { 0, 1 }, PhotonNetwork.playerList.Select(p => p.customProperties["playerid"]));
        Assert.False(PhotonNetwork.room.open);
        Assert.True(SceneManager.GetSceneByName("game1on1").isLoaded);
        Assert.False(SceneManager.GetSceneByName("Menu").isLoaded || SceneManager.GetSceneByName("Loading").isLoaded);
    }

    [Fact]
    public void MatchmakingJoinsAnOpenRoomAndRenamesATakenName()
    {
        Play.Boot();
        // With SlitheryRoom taken and the only other room closed, the new room's name gets the
        // suffix 1.
        Play.Do("peer room SlitheryRoom closed", "peer room Alice closed", "press Canvas/Menu/Multiplayer", "wait 1");
        Assert.Equal("SlitheryRoom1", PhotonNetwork.room.name);

        Play.Boot();
        Play.Do("peer room Alice open", "press Canvas/Menu/Multiplayer");
        // Polls in steps of 0.02 s, at most 100 of them (2 s), until the client is in a room; here
        // it joins the open room instead of creating one.
        for (int i = 0; i < 100 && PhotonNetwork.room == null; i++) Play.Do("wait 0.02");
        // Alice, the master, numbers the joiner before its join callback has run.
        Play.Do("peer prop Alice playerid 1", "wait 1");
        Assert.Equal("Alice", PhotonNetwork.room.name);
        Assert.False(PhotonNetwork.isMasterClient);
        Assert.Equal(1, PhotonNetwork.player.customProperties["playerid"]);
        // The match scene loads only when the master sends LoadRace.
        Play.Do("peer rpc Alice LoadRace 0", "wait 0.1");
        Assert.True(SceneManager.GetSceneByName("game1on1").isLoaded);

        // Alice's room closes between the room list and the join: this client hosts instead.
        Play.Boot();
        Play.Do("peer room Alice open", "press Canvas/Menu/Multiplayer");
        // Waits for the connection, then closes the listed room after two short waits. The join
        // therefore fails, and the client creates its own room under the default name.
        for (int i = 0; i < 100 && !PhotonNetwork.connected; i++) Play.Do("wait 0.02");
        Play.Do("wait 0.02", "wait 0.02", "peer room Alice closed", "wait 1");
        Assert.Equal("SlitheryRoom", PhotonNetwork.room.name);
    }

    [Fact]
    public void BackUnloadsTheLoadingScene()
    {
        Play.Boot();
        // Back from the loading screen removes the matchmaking object and the Loading scene, shows
        // the menu, and leaves "banner hidden" as the last ad line.
        Play.Do("press Canvas/Menu/Multiplayer", "wait 1", "press LoadingCanvas/Back");
        Assert.Null(GameObject.Find("PUNMenu"));
        Assert.False(SceneManager.GetSceneByName("Loading").isLoaded);
        Assert.True(Play.Active("Canvas/Menu"));
        Assert.EndsWith("Ads: banner hidden", Play.Log.Trim());
    }

    [Fact]
    public void OnlineMatchSpawnsTheLocalTopAndExchangesSkills()
    {
        Play.Boot();
        Play.Do("press Canvas/Menu/Multiplayer", "wait 1", "peer join Bob", "wait 0.5");
        BladeController player = GameObject.FindGameObjectWithTag("Player").GetComponent<BladeController>();
        // The local top spawns at (-5, 1, 0) with its first bar full.
        Assert.Equal(new Vector3(-5, 1, 0), player.transform.position);
        Assert.Equal(1, Play.Fill("Canvas/PlayerBars/Bar0"));
        Play.Do("peer rpc Bob ConfirmLoad");
        // loadedPlayers is private, so it is read by reflection. The peer's ConfirmLoad brings it
        // to 2.
        FieldInfo loaded = typeof(PUNRaceManager).GetField("loadedPlayers", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.Equal(2, loaded.GetValue(PUNRaceManager.instance));

        // The remote top spawns at (5, 1, 0) and is then posed at (3, 1, 2). Within 1.5 s the
        // local copy must be less than 0.1 from that pose.
        Play.Do("peer spawn Bob Blade_Online 5 1 0", "peer pose Bob 3 1 2", "wait 1.5");
        BladeController enemy = GameObject.FindGameObjectWithTag("enemy").GetComponent<BladeController>();
        Assert.True(Vector3.Distance(new Vector3(3, 1, 2), enemy.transform.position) < 0.1f);

        player.energy = 100;
        // Local skills act at once on the remote copy and are also sent as RPCs to the other
        // players.
        string sent = Play.Do("wait 0.02", "press Canvas/Stun", "press Canvas/Shield");
        Assert.True(enemy.GetComponent<MovementScript>().isStunned);
        Assert.True(player.shielded);
        Assert.Contains("RPC SendStunRPC sent to the other players", sent);
        Assert.Contains("RPC ShieldRPC sent to the other players", sent);

        // The 2.5 s wait lets the local shield run out first. The peer's RPCs then stun the local
        // top, shield the remote one, and fire a fireball from the remote top toward the local
        // one.
        Play.Do("wait 2.5", "peer rpc Bob SendStunRPC", "peer rpc Bob ShieldRPC", "peer rpc Bob FireballRPC");
        Assert.True(player.GetComponent<MovementScript>().isStunned);
        Assert.True(enemy.shielded);
        Fireball fireball = Play.Get<Fireball>("Effects/Fireball0");
        Assert.Equal(enemy.name, fireball.instancer);
        Assert.Equal((player.transform.position - enemy.transform.position).normalized, fireball.direction);
        Play.Do("wait 0.5");
        Assert.False(fireball.gameObject.activeSelf);

        Play.PushOff(player);
        // Menu on the result screen leaves the room and loads Menu again.
        Play.Do("press Canvas/Result/Menu", "wait 0.2");
        Assert.Null(PhotonNetwork.room);
        Assert.True(SceneManager.GetSceneByName("Menu").isLoaded);
    }
}
