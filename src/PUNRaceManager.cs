/*
 * Sets up a networked match scene: each client spawns its own blade at the spawn point matching
 * its playerid, marks it as the local player and hands it to SkillController. Skill RPCs reach
 * only the other clients, where the effect targets that client's own Player-tagged blade or starts
 * from the enemy-tagged one. Turn, roll and move messages travel through RPCs keyed by the
 * sender's id.
 */
using UnityEngine;

public class PUNRaceManager : Photon.PunBehaviour
{

    public static PUNRaceManager instance;


    /// <summary>
    /// Counts ConfirmLoad RPCs; because they go to All, each client also counts itself.
    /// </summary>
    int loadedPlayers;

    [HideInInspector]
    public float raceTime;

    public double startTimestamp;


    public int[] PosPlayer;




    public Transform[] spawnpos;

    // Use this for initialization
    void Start()
    {
        instance = this;

        Debug.Log("Created car");

        CreatePlayer();

        foreach(PhotonPlayer p in PhotonNetwork.playerList)
        {
        }
        

        // Sent after the blade exists, so each count means that client has spawned.
        photonView.RPC("ConfirmLoad", PhotonTargets.All);
    }

    void Update()
    {

    }
    
    [PunRPC]
    public void ConfirmLoad()
    {
        loadedPlayers++;
    }



    void CreatePlayer()
    {
        //Create in network
        GameInfo.MyPlayerID = (int)PhotonNetwork.player.customProperties["playerid"];

        // playerid must be below spawnpos.Length; with PUNMenu's numbering, a four player room
        // needs four spawn points for ids 0 to 3.
        GameObject blade = PhotonNetwork.Instantiate("Blade_Online", spawnpos[GameInfo.MyPlayerID].position, spawnpos[GameInfo.MyPlayerID].rotation, 0);
        blade.tag = "Player";

        blade.GetComponent<BladeController>().player = true;
        blade.GetComponent<BladeController>().closeup = true;

        blade.GetComponent<BladeController>().Weight = 8;
        blade.GetComponent<BladeController>().Attack = 8;

        blade.GetComponent<BladeController>().Init();

        SkillController.Instance.player = blade.GetComponent<BladeController>();

    }

    public void SendStun()
    {
        photonView.RPC("SendStunRPC", PhotonTargets.Others);
    }

    [PunRPC]
    public void SendStunRPC()
    {
        // Runs on the receiving client, so the stun lands on that client's own player blade.
        SkillController.Instance.StartStun(GameObject.FindGameObjectWithTag("Player").GetComponent<BladeController>());

    }

    public void SendFireball()
    {
        photonView.RPC("FireballRPC", PhotonTargets.Others);
    }

    [PunRPC]
    public void FireballRPC()
    {
        // Direction points from the enemy blade toward the local player.
        var direction = GameObject.FindGameObjectWithTag("Player").transform.position - GameObject.FindGameObjectWithTag("enemy").transform.position;
        SkillController.Instance.StartFireball(direction.normalized, GameObject.FindGameObjectWithTag("enemy").transform);

    }

    public void SendShield()
    {
        photonView.RPC("ShieldRPC", PhotonTargets.Others);
    }

    [PunRPC]
    public void ShieldRPC()
    {
        SkillController.Instance.StartShield( GameObject.FindGameObjectWithTag("enemy").transform);

    }

    //send roll value------------------------------
    [PunRPC]
    public void ShowRoll(int playerid, int value)
    {

    }

    //send unit move-------------------------------
    [PunRPC]
    public void ShowMoveUnit(int playerid, int uid, int step)
    {
        if (playerid == GameInfo.MyPlayerID)
        {
            return; //you have done this locally
        }

    }

    public void SendTurnStart(int nextplayerid)
    {
        Debug.Log("sendturnstart - " +nextplayerid);

        // Sent to All, so the sender runs StartTurn too.
        photonView.RPC("StartTurn", PhotonTargets.All, nextplayerid);
    }

    public void SendRollInfo(int value)
    {
        Debug.Log("SendRollInfo - " + value);
        photonView.RPC("ShowRoll", PhotonTargets.Others, GameInfo.MyPlayerID, value);
    }

    public void SendMoveUnitInfo(int uid, int step)
    {
        Debug.Log("SendMoveUnitInfo - " + uid + " - " + step);

        photonView.RPC("ShowMoveUnit", PhotonTargets.Others, GameInfo.MyPlayerID, uid, step);
    }

    public void SendGameOver(int winner)
    {
        foreach (PhotonPlayer p in PhotonNetwork.playerList)
        {
            if ((int)p.customProperties["playerid"] == winner)
            {
            }
        }
        // Loads the GameOver scene regardless of what the winner loop finds.
        Application.LoadLevel("GameOver");
    }

    public void ResetToMenu()
    {
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.LoadLevel("Menu");

    }
}
