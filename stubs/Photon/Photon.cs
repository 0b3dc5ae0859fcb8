// Stand-in of Photon PUN (a game's server): one local client; the rooms and the other players are kept in memory and driven through PhotonServer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Photon
{
    // No Photon.MonoBehaviour here: with it, a script that imports both UnityEngine and Photon
    // (GameManager) could not name MonoBehaviour. PunBehaviour carries its photonView instead.
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }

        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
    }
}

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out object v) ? v : null; }
            set { base[key] = value; }
        }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class PunRPC : Attribute { }

public enum PhotonTargets { All, Others }

public static class ErrorCode
{
    public const short GameIdAlreadyExists = 32766;
    public const short GameDoesNotExist = 32758;
    public const short GameClosed = 32764;
    public const short GameFull = 32765;
}

public class PhotonMessageInfo { }

public class PhotonStream
{
    private readonly Queue<object> data = new Queue<object>();
    public bool isWriting { get; }
    internal PhotonStream(bool writing, params object[] values)
    {
        isWriting = writing;
        foreach (object v in values) data.Enqueue(v);
    }
    public void SendNext(object o) { data.Enqueue(o); }
    public object ReceiveNext() { return data.Dequeue(); }
}

public class PhotonPlayer
{
    private static int lastId;
    public string name;
    public readonly int ID = ++lastId;
    public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();

    internal PhotonPlayer(string name) { this.name = name; }

    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable props)
    {
        foreach (var p in props) customProperties[p.Key] = p.Value;
        PhotonNetwork.Callback("OnPhotonPlayerPropertiesChanged", (object)new object[] { this, props });
    }
}

public class RoomInfo
{
    public string name;
    protected bool isOpen = true;
    public bool open { get { return isOpen; } }
    public int maxPlayers = 2;
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
}

public class Room : RoomInfo
{
    public new bool open { get { return isOpen; } set { isOpen = value; } }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsOpen = true;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    internal PhotonPlayer owner;
    /// <summary>
    /// A view counts as mine when it has no owner, as scene views and local spawns have here; PUN
    /// instead compares the owner with the local player.
    /// </summary>
    public bool isMine { get { return owner == null; } }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        // Others is only logged and runs no method anywhere; All runs the method on this client at
        // once, before RPC returns.
        if (target == PhotonTargets.Others)
        {
            Debug.Log("PhotonNetwork: RPC " + methodName + " sent to the other players");
            return;
        }
        Receive(methodName, parameters);
    }

    internal bool Receive(string methodName, object[] parameters)
    {
        bool found = false;
        foreach (UnityEngine.MonoBehaviour b in gameObject.components.OfType<UnityEngine.MonoBehaviour>().ToList())
        {
            var m = Engine.FindMethod(b.GetType(), methodName, parameters.Length);
            if (m != null && m.IsDefined(typeof(PunRPC), true)) found |= Engine.Send(b, methodName, parameters);
        }
        return found;
    }
}

public static class PhotonNetwork
{
    private static int lastViewId;
    private static bool joining;
    internal static readonly List<Room> rooms = new List<Room>();
    public static bool connected { get; private set; }
    public static PhotonPlayer player { get; private set; }
    public static Room room { get; private set; }

    static PhotonNetwork()
    {
        Engine.Resetting += Reset;
        Engine.FrameEnding += WritePoses;
        Reset();
    }

    private static void Reset()
    {
        connected = false;
        room = null;
        joining = false;
        rooms.Clear();
        player = new PhotonPlayer("");
    }

    public static PhotonPlayer[] playerList { get { return room == null ? new[] { player } : room.players.ToArray(); } }
    public static PhotonPlayer[] otherPlayers { get { return playerList.Where(p => p != player).ToArray(); } }
    public static bool isMasterClient { get { return room != null && room.players.FirstOrDefault() == player; } }

    /// <summary>Calls a PUN callback on every active MonoBehaviour that has it, on the next frame.</summary>
    internal static void Callback(string name, params object[] args)
    {
        Engine.later.Add(() =>
        {
            foreach (GameObject g in Engine.objects.Where(g => g.Live).ToList()) Engine.SendToObject(g, name, args);
        });
    }

    internal static void Later(Action a) { Engine.later.Add(a); }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        // gameVersion is ignored, so clients are not kept apart by version as in PUN; connecting
        // always succeeds a frame later.
        Later(() => { connected = true; Callback("OnConnectedToMaster"); });
        return true;
    }

    public static bool JoinLobby()
    {
        Callback("OnJoinedLobby");
        Callback("OnReceivedRoomListUpdate");
        return true;
    }

    public static bool LeaveLobby() { return connected; }

    public static RoomInfo[] GetRoomList() { return rooms.Where(r => r != room).ToArray(); }

    /// <summary>In a room, or already joining or creating one, the client takes no other room: an error, false and no callback.</summary>
    private static bool Accepted(string call)
    {
        if (room == null && !joining) return joining = true;
        Debug.LogError("PhotonNetwork: " + call + " refused while the client is in a room or on its way into one");
        return false;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!Accepted("JoinRoom")) return false;
        Later(() =>
        {
            joining = false;
            Room r = rooms.FirstOrDefault(x => x.name == roomName);
            if (r == null || !r.open || r.players.Count >= r.maxPlayers)
            {
                short code = r == null ? ErrorCode.GameDoesNotExist : r.open ? ErrorCode.GameFull : ErrorCode.GameClosed;
                Callback("OnPhotonJoinRoomFailed", (object)new object[] { code, "Could not join " + roomName });
                return;
            }
            r.players.Add(player);
            room = r;
            Callback("OnJoinedRoom");
        });
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
    {
        if (!Accepted("CreateRoom")) return false;
        Later(() =>
        {
            joining = false;
            if (rooms.Any(x => x.name == roomName))
            {
                Callback("OnPhotonCreateRoomFailed", (object)new object[] { ErrorCode.GameIdAlreadyExists, "A game with the name " + roomName + " already exists" });
                return;
            }
            Room r = new Room { name = roomName, maxPlayers = options.MaxPlayers };
            r.open = options.IsOpen;
            r.players.Add(player);
            rooms.Add(r);
            room = r;
            Callback("OnCreatedRoom");
            Callback("OnJoinedRoom");
        });
        return true;
    }

    public static bool LeaveRoom()
    {
        if (room == null) return false;
        room.players.Remove(player);
        if (room.players.Count == 0) rooms.Remove(room);
        room = null;
        Callback("OnLeftRoom");
        return true;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        // group is ignored here; PUN uses it as the interest group of the new object.
        return Spawn(prefabName, position, rotation, null);
    }

    internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, PhotonPlayer owner)
    {
        GameObject g = (GameObject)UnityEngine.Object.Instantiate(Engine.resources[prefabName], position, rotation);
        PhotonView v = g.GetComponent<PhotonView>();
        // IDs count up from 1001 for every spawn whatever the owner, while PUN builds them from
        // the owner's actor number times 1000.
        v.viewID = ++lastViewId + 1000;
        v.owner = owner;
        return g;
    }

    /// <summary>
    /// Only loads the scene; PUN's LoadLevel can also make the other clients in the room follow it.
    /// </summary>
    public static void LoadLevel(string levelName) { UnityEngine.SceneManagement.SceneManager.LoadScene(levelName); }

    /// <summary>Each local view asks its scripts for their state, as sent to the other players each frame.</summary>
    private static void WritePoses()
    {
        // Called at every frame end, while PUN calls OnPhotonSerializeView at its send rate; what
        // the scripts write into the stream is dropped.
        foreach (PhotonView v in Engine.objects.Where(g => g.Live).Select(g => g.GetComponent<PhotonView>()).Where(v => v != null && v.isMine).ToList())
            Engine.SendToObject(v.gameObject, "OnPhotonSerializeView", new PhotonStream(true), new PhotonMessageInfo());
    }
}

/// <summary>
/// The server's side of the other players (stand-in API, not in PUN): they make rooms, join and
/// leave the local room, have copies of their networked prefabs here, move them and send RPCs.
/// </summary>
public static class PhotonServer
{
    public static void MakeRoom(string name, bool open)
    {
        Room r = PhotonNetwork.rooms.FirstOrDefault(x => x.name == name);
        if (r == null)
        {
            r = new Room { name = name };
            r.players.Add(new PhotonPlayer(name));
            PhotonNetwork.rooms.Add(r);
        }
        r.open = open;
    }

    public static void Join(string name)
    {
        Room r = PhotonNetwork.room;
        if (r == null || r.players.Count >= r.maxPlayers || !r.open)
        {
            Debug.Log("PhotonServer: " + name + " cannot join the local room");
            return;
        }
        PhotonPlayer p = new PhotonPlayer(name);
        r.players.Add(p);
        PhotonNetwork.Callback("OnPhotonPlayerConnected", p);
    }

    public static void Leave(string name)
    {
        PhotonPlayer p = PhotonNetwork.otherPlayers.FirstOrDefault(x => x.name == name);
        if (p == null) return;
        PhotonNetwork.room.players.Remove(p);
        foreach (PhotonView v in Views(p)) UnityEngine.Object.Destroy(v.gameObject);
        PhotonNetwork.Callback("OnPhotonPlayerDisconnected", p);
    }

    public static GameObject Spawn(string name, string prefabName, Vector3 position)
    {
        PhotonPlayer p = PhotonNetwork.otherPlayers.FirstOrDefault(x => x.name == name) ?? new PhotonPlayer(name);
        GameObject g = PhotonNetwork.Spawn(prefabName, position, Quaternion.identity, p);
        // The owner streams its pose from the first moment: the spawn pose is the copy's first one.
        Send(g, position, Quaternion.identity);
        return g;
    }

    public static void Pose(string name, Vector3 position)
    {
        foreach (PhotonView v in Views(null).Where(v => v.owner.name == name)) Send(v.gameObject, position, v.transform.rotation);
    }

    private static void Send(GameObject copy, Vector3 position, Quaternion rotation)
    {
        Engine.SendToObject(copy, "OnPhotonSerializeView", new PhotonStream(false, position, rotation), new PhotonMessageInfo());
    }

    /// <summary>Another player in the room sets a custom property of the local player; the server hands it on.</summary>
    public static void Property(string name, string key, int value)
    {
        if (!PhotonNetwork.otherPlayers.Any(x => x.name == name))
        {
            Debug.Log("PhotonServer: " + name + " is not in the local room");
            return;
        }
        PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { key, value } });
    }

    /// <summary>An RPC from another player: it runs on every view here that has that [PunRPC] method.</summary>
    public static bool Rpc(string name, string method, params object[] args)
    {
        bool found = false;
        foreach (PhotonView v in Engine.objects.Where(g => g.Live).Select(g => g.GetComponent<PhotonView>()).Where(v => v != null).ToList())
            found |= v.Receive(method, args);
        return found;
    }

    private static List<PhotonView> Views(PhotonPlayer owner)
    {
        return Engine.objects.Where(g => g.Live).Select(g => g.GetComponent<PhotonView>())
            .Where(v => v != null && !v.isMine && (owner == null || v.owner == owner)).ToList();
    }
}
