// Stand-in for Photon Unity Networking (PUN), a game server that can't run here: an in-process cloud.
// Connecting, lobbies, rooms and the master client follow PUN's flow; callbacks go by name to the
// active scripts on the next frame. RPCs to All run here; RPCs to Others go to the remote players a
// test adds with AddRemotePlayer, whose own RPCs come back through PhotonPlayer.SendRpc.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum ConnectionState { Disconnected, Connecting, Connected }
public enum DisconnectCause { DisconnectByClientTimeout }
public enum PhotonTargets { All, Others }

[AttributeUsage(AttributeTargets.Method)] public sealed class PunRPC : Attribute { }

public class TypedLobby { public static readonly TypedLobby Default = new TypedLobby(); }

public class RoomOptions { public bool IsVisible = true, IsOpen = true; public byte MaxPlayers; }

public class RoomInfo
{
    public string Name { get; internal set; }
    public bool IsOpen { get; internal set; } = true;
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
}

public class Room : RoomInfo { }

public class PhotonPlayer
{
    internal string NickName;
    internal bool IsLocal;
    internal Action<string, object[]> onRpc;
    /// <summary>Receives what this remote player was sent (test hook).</summary>
    public readonly List<string> received = new List<string>();

    /// <summary>The remote player calls an RPC on this client's views.</summary>
    public void SendRpc(string methodName, params object[] args) { PhotonNetwork.Deliver(methodName, args); }
    public override string ToString() { return NickName; }
}

public class PhotonView : MonoBehaviour
{
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.All) PhotonView.Invoke(this, methodName, parameters);
        foreach (PhotonPlayer p in PhotonNetwork.otherPlayers) { p.received.Add(methodName); p.onRpc?.Invoke(methodName, parameters); }
    }

    /// <summary>
    /// Stops at the first script with a matching PunRPC method; PUN calls the method on every
    /// script of the view's object that has it.
    /// </summary>
    internal static bool Invoke(PhotonView view, string methodName, object[] args)
    {
        foreach (MonoBehaviour mb in view.gameObject.components.OfType<MonoBehaviour>().ToArray())
        {
            MethodInfo m = mb.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (m == null || !m.IsDefined(typeof(PunRPC), true)) continue;
            ParameterInfo[] ps = m.GetParameters();
            object[] call = args;
            // A single array argument arrives spread over the params array; PUN packs it back.
            if (ps.Length == 1 && ps[0].ParameterType.IsArray && !(args.Length == 1 && ps[0].ParameterType.IsInstanceOfType(args[0])))
            {
                Array packed = Array.CreateInstance(ps[0].ParameterType.GetElementType(), args.Length);
                Array.Copy(args, packed, args.Length);
                call = new object[] { packed };
            }
            Engine.Call(mb, methodName, call);
            return true;
        }
        return false;
    }
}

public static class PhotonNetwork
{
    static readonly List<RoomInfo> rooms = new List<RoomInfo>();
    static readonly PhotonPlayer local = new PhotonPlayer { NickName = "local", IsLocal = true };
    public static ConnectionState connectionState { get; private set; }
    public static bool autoJoinLobby = true;
    static bool insideLobby;
    public static Room room { get; private set; }
    public static bool isMasterClient { get; private set; }
    internal static PhotonPlayer[] otherPlayers { get { return room == null ? new PhotonPlayer[0] : room.players.Where(p => !p.IsLocal).ToArray(); } }

    public static void Reset() { rooms.Clear(); connectionState = ConnectionState.Disconnected; insideLobby = false; room = null; isMasterClient = false; autoJoinLobby = true; }

    static void Callback(string name, params object[] args)
    {
        Engine.RunNextFrame(() =>
        {
            foreach (GameObject go in Engine.objects.ToArray())
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                    if (mb.isActiveAndEnabled && Engine.HasMethod(mb, name, args.Length)) Engine.Call(mb, name, args);
        });
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        connectionState = ConnectionState.Connecting;
        Engine.RunNextFrame(() =>
        {
            connectionState = ConnectionState.Connected;
            if (autoJoinLobby) JoinLobby(); else Callback("OnConnectedToMaster");
        });
        return true;
    }

    public static bool JoinLobby()
    {
        if (connectionState != ConnectionState.Connected) return false;
        insideLobby = true;
        Callback("OnJoinedLobby");
        Callback("OnReceivedRoomListUpdate");
        return true;
    }

    public static bool LeaveLobby() { insideLobby = false; return true; }

    public static RoomInfo[] GetRoomList() { return insideLobby ? rooms.ToArray() : new RoomInfo[0]; }

    /// <summary>
    /// The room is set at once, and MaxPlayers, IsVisible and the lobby are ignored; in PUN the
    /// room exists only after the server answers, and a full room takes no more players.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
    {
        if (connectionState != ConnectionState.Connected) return false;
        room = new Room { Name = roomName, IsOpen = options == null || options.IsOpen };
        room.players.Add(local);
        rooms.Add(room);
        isMasterClient = true;
        Callback("OnCreatedRoom");
        Callback("OnJoinedRoom");
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        RoomInfo info = rooms.FirstOrDefault(r => r.Name == roomName && r.IsOpen);
        // The failure callback carries no arguments; PUN passes a return code and a message.
        if (connectionState != ConnectionState.Connected || info == null) { Callback("OnPhotonJoinRoomFailed"); return false; }
        room = info as Room ?? new Room { Name = info.Name };
        if (!(info is Room)) { room.players.AddRange(info.players); rooms.Remove(info); rooms.Add(room); }
        room.players.Add(local);
        isMasterClient = false;
        foreach (PhotonPlayer p in otherPlayers) p.onRpc?.Invoke("OnPhotonPlayerConnected", new object[] { local });
        Callback("OnJoinedRoom");
        return true;
    }

    /// <summary>
    /// The client stays out of the lobby afterwards; PUN returns to the master server and, with
    /// autoJoinLobby, joins the lobby again.
    /// </summary>
    public static bool LeaveRoom()
    {
        if (room == null) return false;
        room.players.Remove(local);
        if (room.players.Count == 0) rooms.Remove(room);
        room = null;
        isMasterClient = false;
        Callback("OnLeftRoom");
        return true;
    }

    public static void Disconnect()
    {
        if (room != null) LeaveRoom();
        insideLobby = false;
        connectionState = ConnectionState.Disconnected;
        Callback("OnDisconnectedFromPhoton");
    }

    /// <summary>
    /// The first active object whose view has the method takes the call; PUN routes each RPC to the
    /// one view with the sending view's ID.
    /// </summary>
    internal static void Deliver(string methodName, object[] args)
    {
        foreach (GameObject go in Engine.objects.ToArray())
        {
            PhotonView view = go.GetComponent<PhotonView>();
            if (view != null && go.activeInHierarchy && PhotonView.Invoke(view, methodName, args)) return;
        }
    }

    // ---- test hooks: the other side of the cloud ----

    /// <summary>A remote player joins the current room; onRpc receives what this client sends to Others.</summary>
    public static PhotonPlayer AddRemotePlayer(string nickName, Action<string, object[]> onRpc = null)
    {
        PhotonPlayer p = new PhotonPlayer { NickName = nickName, onRpc = onRpc };
        room.players.Add(p);
        Callback("OnPhotonPlayerConnected", p);
        return p;
    }

    /// <summary>An open room, waiting in the lobby, created by a remote player.</summary>
    public static PhotonPlayer AddRemoteRoom(string roomName, string nickName, Action<string, object[]> onRpc = null)
    {
        PhotonPlayer p = new PhotonPlayer { NickName = nickName, onRpc = onRpc };
        RoomInfo info = new RoomInfo { Name = roomName };
        info.players.Add(p);
        rooms.Add(info);
        return p;
    }

    public static void RemoveRemotePlayer(PhotonPlayer player)
    {
        room?.players.Remove(player);
        Callback("OnPhotonPlayerDisconnected", player);
    }

    /// <summary>The connection to the cloud drops.</summary>
    public static void DropConnection()
    {
        room = null; insideLobby = false; isMasterClient = false;
        connectionState = ConnectionState.Disconnected;
        Callback("OnConnectionFail", DisconnectCause.DisconnectByClientTimeout);
    }
}
