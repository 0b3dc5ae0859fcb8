/*
 * Runs matchmaking for the online modes: it connects to Photon, joins the lobby, joins the first
 * open room whose size matches the mode or creates one, and loads the mode's scene once the room
 * holds enough players. The master client gives every player a playerid custom property and
 * renumbers on each join and leave, so ids run from 0 without gaps. When the room is full, the
 * master closes it and sends LoadRace to all clients with its own id. IsInRoom, set and cleared by
 * the room callbacks, drives both Update and WaitForPlay.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class PUNMenu : Photon.PunBehaviour
{

    /// <summary>
    /// Set only on the client that created the room; nothing here clears it.
    /// </summary>
    public static bool IsCreater = false;
    /// <summary>
    /// Keeps the first instance; later ones do not replace it.
    /// </summary>
    private static PUNMenu instance;
    List<RoomJoiner> rooms = new List<RoomJoiner>();
    /// <summary>
    /// Base room name; a name clash appends 1 and retries.
    /// </summary>
    string RoomName = "SlitheryRoom";
    public static bool IsInRoom = false;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public static PUNMenu GetInstante()
    {
        return instance;
    }

    // Use this for initialization
    void Start()
    {
        // Offline mode skips networking and loads the offline scene directly.
        if(GameInfo.gGameMode == GameInfo.GameMode.OfflineMode)
        {
            Application.LoadLevel("offline");
        }
        else
        {
            if (PhotonNetwork.connected)
            {
                StartCoroutine("WaitForPlay");
            }
            else
            {
                // Connecting leads to OnConnectedToMaster, then the lobby and room list callbacks;
                // the coroutine waits for the resulting room.
                PhotonNetwork.ConnectUsingSettings("v1.0");

                StartCoroutine("WaitForPlay");
            }
        }
    }

    void Update()
    {

        if (IsInRoom)
        {
            // Runs every frame; CallLoadRace only acts on the master client while the room is open
            // and closes it, so the load is sent once and no one else joins.
            if (PhotonNetwork.playerList.Length == 2 && GameInfo.gGameMode == GameInfo.GameMode.PvPMode)
            {
                CallLoadRace();
            }
            if (PhotonNetwork.playerList.Length == 4 && GameInfo.gGameMode == GameInfo.GameMode.Player4Mode)
            {
                CallLoadRace();
            }

            if (PhotonNetwork.playerList.Length == 1 && GameInfo.gGameMode == GameInfo.GameMode.OfflineMode)
            {
                CallLoadRace();
            }
        }
            
    }

    public void OnClickBackButton()
    {
        if (PhotonNetwork.connected)
        {

            // Leaves the room and the lobby before loading the mode selection scene.
            PhotonNetwork.LeaveRoom();
            PhotonNetwork.LeaveLobby();
        }

        Application.LoadLevel("SelectMode");
    }

    void TryJoin()
    {

    }

    void TryCreate()
    {
        Debug.Log( "Trying Creating Room");
        CreateGame();
    }



    IEnumerator WaitForPlay()
    {
        while (true)
        {
            yield return new WaitForSeconds(.5f);

            // Polls every half second; once in a room, it waits another half second, sets the
            // player name, and stops.
            if (IsInRoom)
            {
                yield return new WaitForSeconds(.5f);


                PhotonNetwork.player.name = GameInfo.GetPlayerName();


                break;
            }
        }
    }

    public override void OnConnectedToMaster()
    {
        PhotonNetwork.JoinLobby();
    }

    public override void OnJoinedLobby()
    {

        PhotonNetwork.player.name = GameInfo.GetPlayerName();

    }

    public override void OnReceivedRoomListUpdate()
    {
        bool joined = false;

        // Joins the first open room of this mode's size, which is how CreateGame tells the modes
        // apart.
        foreach (RoomInfo room in PhotonNetwork.GetRoomList())
        {
            if(!room.open || room.maxPlayers != (GameInfo.gGameMode == GameInfo.GameMode.Player4Mode ? 4 : 2))
                continue;

            PhotonNetwork.JoinRoom(room.name);

            joined = true;
            break;
        }

        // No matching room was in the list, so this client hosts one.
        if(!joined)
            CreateGame();

    }

    public void CreateGame()
    {
        RoomOptions op = new RoomOptions();

        int i = 2;
        if (GameInfo.gGameMode == GameInfo.GameMode.Player4Mode)
        {
            i = 4;
        }

        // Room size is the only thing that marks the mode: 4 for Player4Mode and 2 otherwise.
        op.MaxPlayers = (byte)i;
        op.IsOpen = true;
        
        PhotonNetwork.CreateRoom(RoomName, op, TypedLobby.Default);
    }

    public override void OnPhotonCreateRoomFailed(object[] codeMessage)
    {
        // Only a name clash retries, so SlitheryRoom becomes SlitheryRoom1 and then
        // SlitheryRoom11; other error codes get no retry.
        if ((short)codeMessage[0] == ErrorCode.GameIdAlreadyExists)
        {
            RoomName += "1";
            CreateGame();

        }
    }

    bool checkSameNameOnPlayersList(string name)
    {
        // Compares only against other players, not the local one.
        foreach (PhotonPlayer player in PhotonNetwork.otherPlayers)
        {
            if (player.name.Equals(name))
            {
                return true;
            }
        }

        return false;
    }

    public override void OnCreatedRoom()
    {       
        IsCreater = true;

        Debug.Log("created Room + " + PhotonNetwork.room.name);
    }

    public override void OnJoinedRoom()
    {
        // The creator starts with id 0; the master numbers every joiner in list order.
        if (PhotonNetwork.isMasterClient)
            SetCustomProperties(PhotonNetwork.player, 0);

        IsInRoom = true;

        Debug.Log("Joined Room + " + PhotonNetwork.room.name);
    }

    public override void OnLeftRoom()
    {
        IsInRoom = false;
    }

    public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        // No room was joined, so this client hosts one instead.
        Debug.Log("Failed Join Room + " + codeAndMsg[1]);
        CreateGame();
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (PhotonNetwork.isMasterClient)
        {
            int i = 0;
            // Ids follow playerList order, so three players get 0, 1 and 2; these ids index the
            // spawn points in PUNRaceManager.
            foreach (PhotonPlayer p in PhotonNetwork.playerList)
            {
                SetCustomProperties(p, i++);

                Debug.Log("playername: " + p.name + "  :id:"+ p.customProperties["playerid"]);
            }
        }
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer disconnetedPlayer)
    {
        if(PhotonNetwork.isMasterClient)
        {
            int i = 0;
            // Renumbering after a leave closes the gap, so ids 0 and 2 become 0 and 1.
            foreach (PhotonPlayer p in PhotonNetwork.playerList)
            {
                SetCustomProperties(p, i++);
            }
        }
    }

    public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
    }

    public void UpdatePlayerList()
    {
        Debug.Log("updating");
        int i = 0;
        foreach (PhotonPlayer p in PhotonNetwork.playerList)
        {
            if (p == PhotonNetwork.player)
            {

            }


            if (p.customProperties.ContainsKey("car"))
            {


            }

            i++;
                
        }
    }

    public void CallLoadRace()
    {
        // The open check makes the load happen once: the room is closed before the RPC, so later
        // Update calls do nothing.
        if (PhotonNetwork.isMasterClient && PhotonNetwork.room.open)
        {
            PhotonNetwork.room.open = false;

            // Passes the master's own playerid, which LoadRace stores on every client.
            photonView.RPC("LoadRace", PhotonTargets.All, PhotonNetwork.player.customProperties["playerid"]);

        }
    }

    [PunRPC]
    public void LoadRace(int masterPlayerID)
    {
        GameInfo.roomCreatorPlayerId = masterPlayerID;
        
        // Each client loads the scene for its own game mode.
        if (GameInfo.gGameMode == GameInfo.GameMode.Player4Mode)
            PhotonNetwork.LoadLevel("game4players");

        if (GameInfo.gGameMode == GameInfo.GameMode.OfflineMode)
            PhotonNetwork.LoadLevel("offline");


        if (GameInfo.gGameMode == GameInfo.GameMode.PvPMode)
            PhotonNetwork.LoadLevel("game1on1");

    }

    void SetCustomProperties(PhotonPlayer player, int playerid)
    {
        ExitGames.Client.Photon.Hashtable hash;
        hash = new ExitGames.Client.Photon.Hashtable();
        // PUNRaceManager reads this key back as an int when spawning.
        hash.Add("playerid", playerid);

        player.SetCustomProperties(hash);

    }

    public void ResetToMenu()
    {
        GameManager.instance.ShowBanner(true);
        // Shows the banner and unloads the scene named Loading.
        SceneManager.UnloadScene(SceneManager.GetSceneByName("Loading"));

    }

    public void NextCar()
    {
    }
}
