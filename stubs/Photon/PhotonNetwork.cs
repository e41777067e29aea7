// Stand-in for Photon PUN (classic), the game's server, in this process: this client alone. Rooms live
// here; the creator of a room is its master client; other players never arrive. Callbacks are sent, as
// PUN sends them, to every MonoBehaviour that has them, on the next frame. PhotonView.RPC runs the
// [PunRPC] method here for All (and for the local player as target), nowhere for Others.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out object value) ? value : null; }
            set { base[key] = value; }
        }
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour { }
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }

public enum DisconnectCause { DisconnectByServer, DisconnectByServerUserLimit, ExceptionOnConnect, Exception, DisconnectByClientTimeout, InternalReceiveException }

[AttributeUsage(AttributeTargets.Method)]
public sealed class PunRPC : Attribute { }

public class TypedLobby { }

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public bool IsOpen = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    public string Name { get; internal set; }
    public int PlayerCount { get { return players.Count; } }
    public int MaxPlayers { get; internal set; }
    public bool IsOpen { get; set; } = true;
    public bool IsVisible { get; set; } = true;
    public Hashtable CustomProperties { get; internal set; } = new Hashtable();
}

public class Room : RoomInfo { }

public class PhotonPlayer
{
    internal PhotonPlayer(int id) { ID = id; }
    public int ID { get; }
    public string NickName { get; set; } = string.Empty;
    public Hashtable CustomProperties { get; } = new Hashtable();
    public bool IsMasterClient { get { return PhotonNetwork.room != null && PhotonNetwork.room.players.FirstOrDefault() == this; } }

    /// <summary>
    /// Copies every pair, null values included, and raises no callback; PUN deletes keys set to
    /// null and calls OnPhotonPlayerPropertiesChanged.
    /// </summary>
    public void SetCustomProperties(Hashtable properties)
    {
        foreach (KeyValuePair<object, object> p in properties) CustomProperties[p.Key] = p.Value;
    }

    public PhotonPlayer GetNext()
    {
        if (PhotonNetwork.room == null) return null;
        List<PhotonPlayer> players = PhotonNetwork.room.players;
        int index = players.IndexOf(this);
        return players.Count < 2 ? null : players[(index + 1) % players.Count];
    }

    public override string ToString() { return "#" + ID + " '" + NickName + "'"; }
}

public class PhotonView : Photon.MonoBehaviour
{
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        // AllViaServer and AllBufferedViaServer also run at once here, while PUN runs them locally
        // only when the server sends them back.
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
        if (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient) return;
        RunHere(methodName, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer == PhotonNetwork.player) RunHere(methodName, parameters);
    }

    void RunHere(string methodName, object[] parameters)
    {
        foreach (UnityEngine.MonoBehaviour script in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo method = script.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null || !method.IsDefined(typeof(PunRPC), true)) continue;
            try { method.Invoke(script, parameters.Length == 0 ? null : parameters); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return;
        }
        Debug.LogError("PhotonView with ID " + GetInstanceID() + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @RPC(JS) property!");
    }

    /// <summary>
    /// Every view reports 1 in the error text, where PUN prints the view's own viewID.
    /// </summary>
    int GetInstanceID() { return 1; }
}

public static class PhotonNetwork
{
    static readonly List<Room> rooms = new List<Room>();
    static readonly Queue<Action> callbacks = new Queue<Action>();
    static int nextPlayerID;
    static bool offline;

    static PhotonNetwork()
    {
        Frames.AfterUpdate += Dispatch;
        Frames.OnReset += Clear;
        Clear();
    }

    public static ConnectionState connectionState { get; private set; }
    public static Room room { get; private set; }
    public static PhotonPlayer player { get; private set; }
    public static bool inRoom { get { return room != null; } }
    public static bool isMasterClient { get { return offline || (room != null && player.IsMasterClient); } }
    public static PhotonPlayer[] playerList { get { return room == null ? new[] { player } : room.players.ToArray(); } }

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline) return;
            if (value && connectionState == ConnectionState.Connected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            offline = value;
            if (offline) Later("OnConnectedToMaster");
            else room = null;
        }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connectionState != ConnectionState.Disconnected || offline) return false;
        connectionState = ConnectionState.Connecting;
        callbacks.Enqueue(() =>
        {
            connectionState = ConnectionState.Connected;
            Frames.Broadcast("OnConnectedToMaster");
            Frames.Broadcast("OnJoinedLobby");
        });
        return true;
    }

    public static void Disconnect()
    {
        if (offline)
        {
            offline = false;
            room = null;
            Later("OnDisconnectedFromPhoton");
            return;
        }
        if (connectionState == ConnectionState.Disconnected) return;
        LeaveRoom();
        connectionState = ConnectionState.Disconnected;
        Later("OnDisconnectedFromPhoton");
    }

    public static RoomInfo[] GetRoomList() { return rooms.Where(r => r.IsVisible).ToArray<RoomInfo>(); }

    public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby typedLobby)
    {
        // Offline mode never sets connectionState to Connected, so here this logs an error and
        // returns false; PUN creates an offline room instead.
        if (!CanEnter()) return false;
        if (roomName != null && rooms.Any(r => r.Name == roomName))
        {
            Later("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
            return true;
        }
        Enter(NewRoom(roomName ?? Guid.NewGuid().ToString(), options), true);
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!CanEnter()) return false;
        Room found = rooms.FirstOrDefault(r => r.Name == roomName);
        // A closed or full room fails here with the same code and message as a missing one; the
        // Photon server answers full and closed rooms with codes of their own.
        if (found == null || !found.IsOpen || found.PlayerCount >= found.MaxPlayers)
        {
            Later("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" });
            return true;
        }
        Enter(found, false);
        return true;
    }

    public static bool JoinRandomRoom() { return JoinRandomRoom(null, 0); }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (offline)
        {
            Enter(NewRoom("offline room", new RoomOptions { MaxPlayers = expectedMaxPlayers }), true);
            return true;
        }
        if (!CanEnter()) return false;
        Room found = rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible && r.PlayerCount < r.MaxPlayers
            && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
            && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(p => Equals(r.CustomProperties[p.Key], p.Value))));
        if (found == null) Later("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
        else Enter(found, false);
        return true;
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (room == null || masterClientPlayer == null || !room.players.Contains(masterClientPlayer)) return false;
        room.players.Remove(masterClientPlayer);
        room.players.Insert(0, masterClientPlayer);
        Later("OnMasterClientSwitched", new object[] { masterClientPlayer });
        return true;
    }

    /// <summary>
    /// Does nothing here; PUN sends its queued operations at once rather than at the next send
    /// interval.
    /// </summary>
    public static void SendOutgoingCommands() { }

    static bool CanEnter()
    {
        if (connectionState == ConnectionState.Connected && room == null) return true;
        Debug.LogError("Operation can't be called now: not connected to the lobby, or already in a room.");
        return false;
    }

    static Room NewRoom(string name, RoomOptions options)
    {
        var created = new Room { Name = name, MaxPlayers = options.MaxPlayers, IsOpen = options.IsOpen, IsVisible = options.IsVisible };
        if (options.CustomRoomProperties != null)
            foreach (KeyValuePair<object, object> p in options.CustomRoomProperties) created.CustomProperties[p.Key] = p.Value;
        if (!offline) rooms.Add(created);
        return created;
    }

    static void Enter(Room target, bool created)
    {
        target.players.Add(player);
        room = target;
        if (created) Later("OnCreatedRoom");
        Later("OnJoinedRoom");
    }

    static void LeaveRoom()
    {
        if (room == null) return;
        room.players.Remove(player);
        if (room.PlayerCount == 0) rooms.Remove(room);
        room = null;
    }

    static void Later(string callback, object[] args = null)
    {
        callbacks.Enqueue(() => Frames.Broadcast(callback, args ?? new object[0]));
    }

    static void Dispatch()
    {
        int count = callbacks.Count;
        for (int i = 0; i < count; i++) callbacks.Dequeue()();
    }

    static void Clear()
    {
        rooms.Clear();
        callbacks.Clear();
        offline = false;
        room = null;
        connectionState = ConnectionState.Disconnected;
        player = new PhotonPlayer(++nextPlayerID);
    }
}
