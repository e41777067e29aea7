/*
 * Connects to Photon, matches players into public or code-named private rooms, and relays game
 * actions between clients. A queued action takes one path: a sending method ending in _RPC
 * broadcasts it through mPhotonView, and the matching [PunRPC] handler on each receiving client
 * flattens its arguments into a comma-separated string. OnPhotonCallQueue then queues that string,
 * and OnPlayPhotonCall replays the actions one at a time against GameManager. The queue advances
 * only when the GameManager call invokes OnPhotonCallComplete. Player identity comes from join
 * order, as nickname "PlayerN" and local ID N-1, shared through custom properties and shifted down
 * when someone leaves before the match. The master client closes a full room, gathers profiles,
 * starts the match, drives fake players as AI and broadcasts bankruptcy for players who drop
 * mid-game.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;
using GARTAREN.Eleven.Monopoly;
using ExitGames.Client.Photon;
using TMPro;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Passed to ConnectUsingSettings as the app version; clients with a different string are kept
    /// apart by Photon matchmaking.
    /// </summary>
    private string GameVersion = "MonopolySkin_v1.0_RC";
    public GameManager mGame;
    public PhotonView mPhotonView;
    public TextMeshProUGUI mConnectionLabel;

    /// <summary>
    /// Profiles indexed by player ID (0-based). Connect clears it, and OnJoinedRoom or
    /// ShareFakePlayerInfo allocates it on first use.
    /// </summary>
    public PhotonPlayerProfiles[] mPhotonPlayers;
    /// <summary>
    /// Record of every queued command string at the moment it starts playing, in start order;
    /// nothing here removes entries.
    /// </summary>
    public List<string> mExecutedQueueList = new List<string>();

    /// <summary>
    /// Pending action strings. The head stays in the queue while it runs and is only dequeued in
    /// OnPhotonCallComplete, so a non-empty queue means a command is in progress.
    /// </summary>
    public Queue<string> mPhotonQueue = new Queue<string>();

    public bool mMatchReady;
    /// <summary>
    /// Player indices filled by fake (offline-profile) players; OnMasterClientSwitched uses them to
    /// hand AI control to whichever client is master.
    /// </summary>
    public List<int> mFakePlayerIDs = new List<int>();
    /// <summary>
    /// Set when the app goes to the background; on resume it is subtracted from the current time to
    /// get the seconds spent away.
    /// </summary>
    private DateTime mPauseTime;
    /// <summary>
    /// Whose turn it was at pause time, so the resume code only deducts paused time from a timer
    /// that kept belonging to the same player.
    /// </summary>
    private int mActiveIDWhenPaused;

    void Update()
    {
        // Refreshed every frame so the label follows connection state changes without needing
        // extra callbacks.
        mConnectionLabel.text = "" + PhotonNetwork.connectionState;
    }

    public struct PhotonPlayerProfiles
    {
        public string name;
        public Sprite photo;
    }

    /// <summary>
    /// Clears the profile array first so OnJoinedRoom sizes a fresh one to the new room's
    /// MaxPlayers.
    /// </summary>
    public void Connect()
    {
        mPhotonPlayers = null;
        PhotonNetwork.ConnectUsingSettings(GameVersion);
    }

    /// <summary>
    /// Photon callback after ConnectUsingSettings reaches the lobby; the GameManager flags choose
    /// between creating a private room, joining one by code, or random matchmaking.
    /// </summary>
    void OnJoinedLobby()
    {
        Debugger.Log("OnJoinedLobby", Debugger.PhotonCalls);

        if (mGame.mIsPrivateRoom)
        {
            if (mGame.mIsCreateMode)
            {
                // The room code becomes the room name, so a joiner typing the same code reaches
                // this exact room.
                CreatePrivateRoom("" + mGame.mRoomCode);
            }
            else
            {
                JoinPrivateRoom("" + mGame.mRoomCode);
            }
        }
        else
        {
            JoinGame();
        }
    }

    /// <summary>
    /// Capacity comes from the chosen player count; OnCreatedRoom or OnPhotonCreateRoomFailed
    /// reports the outcome to GameManager.
    /// </summary>
    public void CreatePrivateRoom(string roomName)
    {
        RoomOptions roomOptions = new RoomOptions { MaxPlayers = (byte)mGame.mPlayerCount };

        PhotonNetwork.CreateRoom(roomName, roomOptions, null);
    }

    public void JoinPrivateRoom(string roomName)
    {
        Debugger.Log("Room Name : " + roomName, Debugger.PhotonCalls);
        PhotonNetwork.JoinRoom(roomName);
    }

    // Random Games
    void JoinGame()
    {
        // Random matchmaking only matches rooms whose lobby-visible "playercount" equals the local
        // choice, so a 4-player search never lands in a 2-player room.
        RoomOptions roomOptions = new RoomOptions { MaxPlayers = (byte)mGame.mPlayerCount };

        Hashtable expectedCustomRoomProperties = new Hashtable() { { "playercount", mGame.mPlayerCount }, };

        PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, roomOptions.MaxPlayers);
    }

    /// <summary>
    /// No matching room exists, so this client creates one that later searches with the same player
    /// count can find.
    /// </summary>
    void OnPhotonRandomJoinFailed()
    {
        Debugger.Log("OnPhotonRandomJoinFailed", Debugger.PhotonCalls);

        RoomOptions roomOptions = new RoomOptions { MaxPlayers = (byte)mGame.mPlayerCount };

        roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable();
        roomOptions.CustomRoomProperties.Add("playercount", mGame.mPlayerCount);
        // Listing "playercount" for the lobby is what lets the JoinRandomRoom filter in JoinGame
        // see this property; without it the room would never match.
        roomOptions.CustomRoomPropertiesForLobby = new string[] { "playercount" };

        // A null name lets the server assign a unique room name.
        PhotonNetwork.CreateRoom(null, roomOptions, null);
    }

    /// <summary>
    /// Only private-room flows report success; a random room created after a failed random join
    /// proceeds straight to OnJoinedRoom.
    /// </summary>
    void OnCreatedRoom()
    {
        if (mGame.mIsPrivateRoom)
        {
            mGame.OnRoomSuccessfullyCreated();
        }
    }

    void OnPhotonCreateRoomFailed()
    {
        if (mGame.mIsPrivateRoom)
        {
            mGame.OnRoomCreationUnsuccessful();
        }
    }

    void OnPhotonJoinRoomFailed()
    {
        Debugger.Log("OnPhotonJoinRoomFailed", Debugger.PhotonCalls);
        if (mGame.mIsPrivateRoom)
        {
            mGame.OnJoinRoomFailed();
        }
    }

    /// <summary>
    /// PlayerCount includes this client, so the joiner's position becomes its identity: the third
    /// to join gets nickname "Player3" and local ID 2.
    /// </summary>
    void OnJoinedRoom()
    {
        int count = PhotonNetwork.room.PlayerCount;
        // Kept if already allocated, for example by ShareFakePlayerInfo, so earlier entries are
        // not lost.
        if (mPhotonPlayers == null)
        {
            mPhotonPlayers = new PhotonPlayerProfiles[PhotonNetwork.room.MaxPlayers];
        }
        Debugger.Log("OnJoinedRoom : " + count, Debugger.PhotonCalls);
        PhotonNetwork.player.NickName = "Player" + count;
        mGame.SetPlayerID(count - 1);
        // Must run after SetPlayerID so the "PlayerID" property and the shared info carry the new
        // local ID.
        SetPlayerProperties();
    }

    /// <summary>
    /// Stores the profile in this player's custom properties, which FetchAllPlayers reads later,
    /// and also pushes it to clients already in the room.
    /// </summary>
    void SetPlayerProperties()
    {
        UpdateCustomProperties("Name", mGame.mPlayerProfile.name, PhotonNetwork.player);
        UpdateCustomProperties("Mode", mGame.mPlayerProfile.loginMode, PhotonNetwork.player);
        UpdateCustomProperties("PictureID", mGame.mPlayerProfile.id, PhotonNetwork.player);
        UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);

        // Only reaches players already present; later joiners get this profile from
        // OnPhotonPlayerConnected instead.
        SharePlayerInfo_RPC(mGame.mPlayerProfile.name, mGame.mPlayerProfile.loginMode, mGame.mPlayerProfile.id, mGame.GetLocalID());
    }

    void SharePlayerInfo_RPC(string name, string loginMode, string id, int localID)
    {
        Debug.Log("SharePlayerInfo_RPC");
        // Sent to Others only; the local UI does not list its own player through FoundPlayer here.
        mPhotonView.RPC("SharePlayerInfo", PhotonTargets.Others, name, loginMode, id, localID);
    }

    [PunRPC]
    public void SharePlayerInfo(string name, string loginMode, string id, int localID)
    {
        mGame.mUIManager.FoundPlayer(name, loginMode, id, localID);
    }

    /// <summary>
    /// Reads the player's current property table, inserts or overwrites one key, then sends the
    /// whole table back through SetCustomProperties.
    /// </summary>
    public void UpdateCustomProperties(string key, object value, PhotonPlayer player)
    {
        Hashtable customProperties = player.CustomProperties;
        if (customProperties.ContainsKey(key))
        {
            customProperties[key] = value;
        }
        else
        {
            customProperties.Add(key, value);
        }
        player.SetCustomProperties(customProperties);
    }

    /// <summary>
    /// Returns null when the key has not arrived yet; callers that unbox the result to int will
    /// throw on that null.
    /// </summary>
    public object GetCustomProperties(string key, PhotonPlayer player)
    {
        object result = null;
        if (player.CustomProperties.ContainsKey(key))
        {
            result = player.CustomProperties[key];
        }
        else
        {
            Debugger.Log("Key " + key + " Not Found PlayerID : " + player, Debugger.UI);
        }
        return result;
    }

    private void FetchAllPlayers_RPC()
    {
        // Targets All so every client, master included, rebuilds its mPhotonPlayers from the
        // synced properties.
        mPhotonView.RPC("FetchAllPlayers", PhotonTargets.All);
    }

    /// <summary>
    /// Fills name and photo for each room member at the slot given by its "PlayerID" property.
    /// </summary>
    [PunRPC]
    public void FetchAllPlayers()
    {
        if (IsInRoom())
        {
            foreach (PhotonPlayer p in PhotonNetwork.playerList)
            {
                try
                {
                    // A missing property unboxes null and throws; the catch below logs it and
                    // carries on with the next player.
                    int playerID = (int)GetCustomProperties("PlayerID", p);
                    mPhotonPlayers[playerID].name = (string)GetCustomProperties("Name", p);
                    string mode = (string)GetCustomProperties("Mode", p);
                    string photoID = (string)GetCustomProperties("PictureID", p);
                    GetPhoto(playerID, mode, photoID);
                }
                catch (Exception e)
                {
                    Debug.Log("Exception caught: " + e);
                }
            }
        }
    }

    /// <summary>
    /// "Facebook" profiles load asynchronously from the Graph API; any other mode treats photoID as
    /// an index into the guest picture list, so it must parse as an int in range.
    /// </summary>
    void GetPhoto(int playerID, string mode, string photoID)
    {
        if (mode == "Facebook")
        {
            StartCoroutine(FetchFacebookPicture(playerID, photoID));
        }
        else
        {
            // Only the cached profile is set here, unlike FetchFacebookPicture, which also updates
            // the on-screen player object.
            mPhotonPlayers[playerID].photo = mGame.mUIManager.mGuestPictures[int.Parse(photoID)];
        }
    }

    /// <summary>
    /// Downloads the profile picture, then writes the sprite into both the cached profile and the
    /// player's UI slot, falling back to the default avatar on any request error.
    /// </summary>
    IEnumerator FetchFacebookPicture(int playerID, string fbid)
    {
        string url = "https://graph.facebook.com/" + fbid + "/picture?width=300&height=300";

        WWW www = new WWW(url);
        // Yielding the WWW suspends the coroutine until the download finishes or fails.
        yield return www;
        if (www.error == null)
        {
            Debugger.Log("Fetched Facebook Profile", Debugger.UI);
            Texture2D texture = www.texture;

            // Sprite covers the whole downloaded texture, with its pivot at the bottom-left
            // corner.
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
            mPhotonPlayers[playerID].photo = sprite;
            mGame.mUIManager.mPlayerObject[playerID].mProfilePicture.sprite = sprite;
        }
        else
        {
            Sprite sprite = mGame.mUIManager.mDefaultAvatar;
            mPhotonPlayers[playerID].photo = sprite;
            mGame.mUIManager.mPlayerObject[playerID].mProfilePicture.sprite = sprite;
            Debugger.Log("www : " + www.error, Debugger.UI);
            Debugger.Log("Failed loading image", Debugger.UI);
        }
        // Released after both branches so the request's resources are not kept alive.
        www.Dispose();
    }

    /// <summary>
    /// Runs on every client already in the room when someone joins; only the master acts on a full
    /// room.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // Example with mPlayerCount 4: the fourth arrival makes PlayerCount 4, so the master locks
        // the room and schedules the start sequence.
        if (PhotonNetwork.room.PlayerCount == mGame.mPlayerCount && IsMasterClient())
        {
            mMatchReady = true;
            mGame.mUIManager.mLeaveMMScreen.SetActive(false);
            // Closing and hiding stops further joins while the delayed start is pending.
            CloseRoom();
            // The 2-second delay gives the newcomer time to set its custom properties before
            // profiles are fetched; StartMatch follows 2 seconds after that.
            Invoke("FetchAllPlayers_RPC", 2f);
            Invoke("CallStartMatch", 4f);
        }

        mGame.mUIManager.mWaitingController.SetPlayerJoined(PhotonNetwork.room.PlayerCount, mGame.mPlayerCount);

        // Sent only to the newcomer, so it learns about each existing player, while its own
        // SetPlayerProperties covers the other direction.
        mPhotonView.RPC("SharePlayerInfo", newPlayer, mGame.mPlayerProfile.name, mGame.mPlayerProfile.loginMode, mGame.mPlayerProfile.id, mGame.GetLocalID());
    }

    /// <summary>
    /// Re-checks the room is still full, since a player may have left during the 4-second delay; if
    /// not, the room is opened to matchmaking again.
    /// </summary>
    void CallStartMatch()
    {
        if (IsInRoom() && PhotonNetwork.room.PlayerCount == mGame.mPlayerCount)
        {
            mPhotonView.RPC("StartMatch", PhotonTargets.All);
        }
        else
        {
            ReopenRoom();
        }
    }

    /// <summary>
    /// If in a room, only the master broadcasts the start. With no room at all, the match runs
    /// locally in offline mode, and a non-master in a room does nothing.
    /// </summary>
    void ForceCallStartMatch()
    {
        if (IsInRoom() && IsMasterClient())
        {
            mPhotonView.RPC("StartMatch", PhotonTargets.All);
        }
        else if (!IsInRoom())
        {
            SetOfflineMode();
            StartMatch();
        }
    }

    /// <summary>
    /// Private rooms pass their capacity so GameManager knows how many seats the match has.
    /// </summary>
    [PunRPC]
    public void StartMatch()
    {
        if (mGame.mIsPrivateRoom)
        {
            mGame.PrivateMatchFound(PhotonNetwork.room.MaxPlayers);
        }
        else
        {
            mGame.OnlineMatchFound();
        }
    }

    /// <summary>
    /// Hidden from lobby listings and closed to joins by name or at random.
    /// </summary>
    public void CloseRoom()
    {
        PhotonNetwork.room.IsVisible = false;
        PhotonNetwork.room.IsOpen = false;
    }

    /// <summary>
    /// Guarded by IsInRoom because PhotonNetwork.room is null outside a room.
    /// </summary>
    public void ReopenRoom()
    {
        if (IsInRoom())
        {
            PhotonNetwork.room.IsOpen = true;
            PhotonNetwork.room.IsVisible = true;
        }
    }

    public bool IsMasterClient()
    {
        return PhotonNetwork.isMasterClient;
    }

    public bool IsInRoom()
    {
        return PhotonNetwork.inRoom;
    }

    public void Disconnect()
    {
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Keeps the waiting screen's count current, then handles the leaver by phase: pre-game rooms
    /// renumber, and mid-game the master removes the player through bankruptcy.
    /// </summary>
    public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        mGame.mUIManager.mWaitingController.SetPlayerJoined(PhotonNetwork.room.PlayerCount, mGame.mPlayerCount);

        Debugger.Log("OnPhotonPlayerDisconnect : " + otherPlayer.NickName, Debugger.PhotonCalls);
        if (mGame.IsPreGame())
        {
            Debug.Log("IsPreGame");
            // Every remaining client shifts its own ID down if it joined after the leaver, keeping
            // IDs contiguous from 0.
            OnPlayerDisconnected_PreGame(otherPlayer.NickName);

            if (!mGame.mIsPrivateRoom)
            {
                Debug.Log("IsNotPrivateRoom");
                if (IsMasterClient())
                {
                    // Only the master may change room state, so it alone reopens the room for a
                    // replacement.
                    ReopenRoom();
                }
                // The slot the leaver held is freed in the UI so another player can fill it.
                int playerID = (int)GetCustomProperties("PlayerID", otherPlayer);
                mGame.mUIManager.FindPlayerAgain(playerID);
            }
            else
            {
                Debug.Log("IsPrivateRoom");
                // A private room cannot refill from matchmaking, so the remaining player leaves
                // too and sees the lost-connection screen.
                Disconnect();
                mGame.mUIManager.OnLostConnection();
            }
        }
        else if (mGame.IsInGame())
        {
            // In online games without user migration system, the host is responsible for sending commands to remote players
            // If host gets disconnected and was a remote player, remote player who will become
            // host after migrating will send Bankruptcy commands for host player.
            if (IsMasterClient())
            {
                // Character index 6 of the nickname is its digit: "Player3" yields 3, minus 1
                // gives ID 2.
                OnDeclareBankruptcy_RPC(int.Parse("" + otherPlayer.NickName.ToCharArray()[6]) - 1, true);
            }
        }
    }

    /// <summary>
    /// Runs on every client; the new master turns fake players into AI it drives, while the others
    /// mark them as Player-controlled.
    /// </summary>
    void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        Debug.Log("OnMasterClientSwitched: " + newMasterClient.NickName);
        for (int i = 0; i < mFakePlayerIDs.Count; i++)
        {
            mGame.mPlayers[mFakePlayerIDs[i]].mController = IsMasterClient() ? Player.Controller.AI : Player.Controller.Player;
        }
    }

    /// <summary>
    /// Shifts this client's nickname and ID down by one when the leaver joined earlier. With six
    /// seats at most, a "Player6" leaver changes nobody.
    /// </summary>
    void OnPlayerDisconnected_PreGame(string nickName)
    {
        switch (nickName)
        {
            // Example: if "Player2" leaves, "Player4" becomes "Player3" with ID 2, and "Player1"
            // stays put.
            case "Player6":
                // No Changes Needed
                break;
            case "Player5":
                if (PhotonNetwork.player.NickName.Equals("Player6"))
                {
                    PhotonNetwork.player.NickName = "Player5";
                    mGame.SetPlayerID(4);
                    // The property update lets FetchAllPlayers place this player in its new slot.
                    UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);
                }
                break;
            case "Player4":
                if (PhotonNetwork.player.NickName.Equals("Player6"))
                {
                    PhotonNetwork.player.NickName = "Player5";
                    mGame.SetPlayerID(4);
                    UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);
                }
                else if (PhotonNetwork.player.NickName.Equals("Player5"))
                {
                    PhotonNetwork.player.NickName = "Player4";
                    mGame.SetPlayerID(3);
                    UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);
                }
                break;
            case "Player3":
                if (PhotonNetwork.player.NickName.Equals("Player6"))
                {
                    PhotonNetwork.player.NickName = "Player5";
                    mGame.SetPlayerID(4);
                    UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);
                }
                else if (PhotonNetwork.player.NickName.Equals("Player5"))
                {
                    PhotonNetwork.player.NickName = "Player4";
                    mGame.SetPlayerID(3);
                    UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);
                }
                else if (PhotonNetwork.player.NickName.Equals("Player4"))
                {
                    PhotonNetwork.player.NickName = "Player3";
                    mGame.SetPlayerID(2);
                    UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);
                }
                break;
            case "Player2":
                if (PhotonNetwork.player.NickName.Equals("Player6"))
                {
                    PhotonNetwork.player.NickName = "Player5";
                    mGame.SetPlayerID(4);
                    UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);
                }
                else if (PhotonNetwork.player.NickName.Equals("Player5"))
                {
                    PhotonNetwork.player.NickName = "Player4";
                    mGame.SetPlayerID(3);
                    UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);
                }
                else if (PhotonNetwork.player.NickName.Equals("Player4"))
                {
                    PhotonNetwork.player.NickName = "Player3";
                    mGame.SetPlayerID(2);
                    UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);
                }
                else if (PhotonNetwork.player.NickName.Equals("Player3"))
                {
                    PhotonNetwork.player.NickName = "Player2";
                    mGame.SetPlayerID(1);
                    UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);
                }
                break;
            case "Player1":
                if (PhotonNetwork.player.NickName.Equals("Player6"))
                {
                    PhotonNetwork.player.NickName = "Player5";
                    mGame.SetPlayerID(4);
                    UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);
                }
                else if (PhotonNetwork.player.NickName.Equals("Player5"))
                {
                    PhotonNetwork.player.NickName = "Player4";
                    mGame.SetPlayerID(3);
                    UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);
                }
                else if (PhotonNetwork.player.NickName.Equals("Player4"))
                {
                    PhotonNetwork.player.NickName = "Player3";
                    mGame.SetPlayerID(2);
                    UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);
                }
                else if (PhotonNetwork.player.NickName.Equals("Player3"))
                {
                    PhotonNetwork.player.NickName = "Player2";
                    mGame.SetPlayerID(1);
                    UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);
                }
                else if (PhotonNetwork.player.NickName.Equals("Player2"))
                {
                    PhotonNetwork.player.NickName = "Player1";
                    mGame.SetPlayerID(0);
                    UpdateCustomProperties("PlayerID", mGame.GetLocalID(), PhotonNetwork.player);
                }
                break;
        }
    }

    /// <summary>
    /// Called when the local connection drops: before the match, GameManager handles the pre-game
    /// disconnect; mid-game, the local player goes bankrupt.
    /// </summary>
    public void OnConnectionFail(DisconnectCause cause)
    {
        if (mGame.IsPreGame())
        {
            Debug.Log("IsPreGameDisconnect");
            mGame.OnPreGameDisconnect();
        }
        else if (mGame.IsInGame())
        {
            // A direct call with no completion callback, because there is no room left to
            // broadcast through and the action is not queued.
            mGame.OnDeclareBankruptcy(mGame.GetLocalID(), true, null);
        }
    }

    /// <summary>
    /// Hands mastership to the next player, only during an online match in progress with at least
    /// one other player in the room.
    /// </summary>
    public void SetNewMasterClient()
    {
        if (IsMasterClient() && mGame.IsInGame() && mGame.IsOnlineMultiplayer() && IsInRoom() && PhotonNetwork.room.PlayerCount > 1)
        {
            PhotonNetwork.SetMasterClient(PhotonNetwork.player.GetNext());
            // Sends the master switch immediately instead of waiting for the next regular network
            // update.
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    /// <summary>
    /// Going to background records time and active player, and passes mastership on; coming back
    /// deducts the time away from the running timer and handles a lost room.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // App is going on Background
            mPauseTime = DateTime.Now;
            Debug.Log("Application paused: " + mPauseTime);
            mActiveIDWhenPaused = mGame.GetActiveID();
            // Mastership moves away before backgrounding so the other clients keep a responsive
            // master, in-game or pre-game.
            if (IsMasterClient() && mGame.IsInGame() && mGame.IsOnlineMultiplayer() && IsInRoom() && PhotonNetwork.room.PlayerCount > 1)
            {
                Debug.Log("Setting New Master Client");
                PhotonNetwork.SetMasterClient(PhotonNetwork.player.GetNext());
                // Flushes the switch now, since the backgrounded app may not get another update
                // cycle to send it.
                PhotonNetwork.SendOutgoingCommands();
                Debug.Log("Sending outgoing commands");
            }
            else if (IsMasterClient() && mGame.IsPreGame() && mGame.IsOnlineMultiplayer() && IsInRoom() && PhotonNetwork.room.PlayerCount > 1)
            {
                Debug.Log("PreGame Setting New Master Client");
                PhotonNetwork.SetMasterClient(PhotonNetwork.player.GetNext());
                PhotonNetwork.SendOutgoingCommands();
            }
        }
        else
        {
            // App is coming on Foreground
            Debug.Log("Application unpaused");
            // Example: 12.5 seconds away with 30 seconds left on the round leaves 17.5 after the
            // deduction below.
            double pausedSeconds = DateTime.Now.Subtract(mPauseTime).TotalSeconds;

            // Only matters when a turn timer is running, in online games and single-player games
            // with fake opponents.
            if (mGame.IsOnlineMultiplayer() || (mGame.IsSingleplayer() && mGame.IsFakeMultiplayer))
            {
                // Check if was active and pause the timer
                if (mActiveIDWhenPaused == mGame.GetActiveID())
                {
                    if (mGame.mTimeController.mIsAuctionMode)
                    {
                        mGame.mTimeController.mTimeCurrentBidSession -= (float)pausedSeconds;
                    }
                    else
                    {
                        mGame.mTimeController.mTimeCurrentRound -= (float)pausedSeconds;
                    }
                }
            }

            Debug.Log("Went to background for " + pausedSeconds + " seconds.");

            if (mGame.IsOnlineMultiplayer() || (mGame.IsSingleplayer() && mGame.IsFakeMultiplayer))
            {
                // The room was lost while in the background during a match, so the local player
                // goes bankrupt and nothing else runs.
                if (!IsInRoom() && mGame.IsInGame())
                {
                    mGame.OnDeclareBankruptcy(mGame.GetLocalID(), true, null);
                    return;
                }
            }

            if (mGame.IsOnlineMultiplayer() || (mGame.IsSingleplayer() && mGame.IsFakeMultiplayer))
            {
                // Same loss before the match starts sends the player back through the pre-game
                // disconnect path.
                if (!IsInRoom() && mGame.IsPreGame())
                {
                    mGame.OnPreGameDisconnect();
                }
            }
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            Debug.Log("Application focus: " + hasFocus);
        }
        else
        {
            Debug.Log("Application OnFocus: " + hasFocus);
        }
    }

    // Sending Shuffle List
    public void SendShuffleLists_RPC(int[] communityChestList, int[] chanceList)
    {
        // Sent to Others only; the sender already holds the shuffled lists it generated.
        mPhotonView.RPC("SendShuffleLists", PhotonTargets.Others, communityChestList, chanceList);
    }

    [PunRPC]
    public void SendShuffleLists(int[] communityChestList, int[] chanceList)
    {
        // Not queued, so it takes effect at once, ahead of any pending queued commands.
        mGame.SendShuffleLists(communityChestList, chanceList);
    }

    // OnRollDice
    public void OnRollDice_RPC(int roll1, int roll2, bool overrideDouble)
    {
        mPhotonView.RPC("OnRollDice", PhotonTargets.All, roll1, roll2, overrideDouble);
    }

    [PunRPC]
    public void OnRollDice(int roll1, int roll2, bool overrideDouble)
    {
        // bool.ToString() produces "True" or "False", which OnPlayPhotonCall compares against
        // "True".
        OnPhotonCallQueue("OnRollDice," + roll1 + "," + roll2 + "," + (overrideDouble).ToString());
    }

    // OnBuySite
    public void OnBuySite_RPC(int tileID)
    {
        mPhotonView.RPC("OnBuySite", PhotonTargets.All, tileID);
    }

    [PunRPC]
    public void OnBuySite(int tileID)
    {
        OnPhotonCallQueue("OnBuySite," + tileID);
    }

    // OnBuyStation
    public void OnBuyStation_RPC(int tileID)
    {
        mPhotonView.RPC("OnBuyStation", PhotonTargets.All, tileID);
    }

    [PunRPC]
    public void OnBuyStation(int tileID)
    {
        OnPhotonCallQueue("OnBuyStation," + tileID);
    }

    // OnBuyUtility
    public void OnBuyUtility_RPC(int tileID)
    {
        mPhotonView.RPC("OnBuyUtility", PhotonTargets.All, tileID);
    }

    [PunRPC]
    public void OnBuyUtility(int tileID)
    {
        OnPhotonCallQueue("OnBuyUtility," + tileID);
    }

    // OnPayCC10Fine
    public void OnPayCC10Fine_RPC(int playerID)
    {
        mPhotonView.RPC("OnPayCC10Fine", PhotonTargets.All, playerID);
    }

    [PunRPC]
    public void OnPayCC10Fine(int playerID)
    {
        OnPhotonCallQueue("OnPayCC10Fine," + playerID);
    }

    // OnTakeAChance
    public void OnTakeAChance_RPC(int playerID)
    {
        mPhotonView.RPC("OnTakeAChance", PhotonTargets.All, playerID);
    }

    [PunRPC]
    public void OnTakeAChance(int playerID)
    {
        OnPhotonCallQueue("OnTakeAChance," + playerID);
    }

    // OnLoadTrade
    public void OnLoadTrade_RPC(int localID, string incomingCardSyntax, int lPMoney, int remoteID, string outgoingCardSyntax, int rPMoney)
    {
        // Card lists travel as strings produced by the card syntax and are rebuilt by
        // RetrieveCardList on playback.
        mPhotonView.RPC("OnLoadTrade", PhotonTargets.All, localID, incomingCardSyntax, lPMoney, remoteID, outgoingCardSyntax, rPMoney);
    }

    [PunRPC]
    public void OnLoadTrade(int localID, string incomingCardSyntax, int lPMoney, int remoteID, string outgoingCardSyntax, int rPMoney)
    {
        // The playback split on commas relies on neither card syntax string containing a comma,
        // since arguments are found by position.
        OnPhotonCallQueue("OnLoadTrade," + localID + "," + incomingCardSyntax + "," + lPMoney + "," + remoteID + "," + outgoingCardSyntax + "," + rPMoney);
    }


    // OnAcceptTrade(List<Card> incoming, int incomingTransAmt, int initiatorID, List<Card> outgoing, int outgoingTransAmt, int deciderID)
    public void OnAcceptTrade_RPC(string incoming, int incomingTransAmt, int initiatorID, string outgoing, int outgoingTransAmt, int deciderID)
    {
        mPhotonView.RPC("OnAcceptTrade", PhotonTargets.All, incoming, incomingTransAmt, initiatorID, outgoing, outgoingTransAmt, deciderID);
    }

    [PunRPC]
    public void OnAcceptTrade(string incoming, int incomingTransAmt, int initiatorID, string outgoing, int outgoingTransAmt, int deciderID)
    {
        OnPhotonCallQueue("OnAcceptTrade," + incoming + "," + incomingTransAmt + "," + initiatorID + "," + outgoing + "," + outgoingTransAmt + "," + deciderID);
    }

    // OnDeclineTrade(List<Card> incoming, List<Card> outgoing, int initiatorID, int deciderID)
    public void OnDeclineTrade_RPC(string incoming, string outgoing, int initiatorID, int deciderID)
    {
        mPhotonView.RPC("OnDeclineTrade", PhotonTargets.All, incoming, outgoing, initiatorID, deciderID);
    }

    [PunRPC]
    public void OnDeclineTrade(string incoming, string outgoing, int initiatorID, int deciderID)
    {
        OnPhotonCallQueue("OnDeclineTrade," + incoming + "," + outgoing + "," + initiatorID + "," + deciderID);
    }

    // OnBuildHousesAndHotel(int tileID, int houseCost, int hotelCost, int houses, bool buildHotel, int ID)
    public void OnBuildHousesAndHotel_RPC(int tileID, int houseCost, int hotelCost, int houses, bool buildHotel, int ID)
    {
        mPhotonView.RPC("OnBuildHousesAndHotel", PhotonTargets.All, tileID, houseCost, hotelCost, houses, buildHotel, ID);
    }

    [PunRPC]
    public void OnBuildHousesAndHotel(int tileID, int houseCost, int hotelCost, int houses, bool buildHotel, int ID)
    {
        OnPhotonCallQueue("OnBuildHousesAndHotel," + tileID + "," + houseCost + "," + hotelCost + "," + houses + "," + buildHotel.ToString() + "," + ID);
    }

    // OnSellHousesAndHotel(int tileID, int houseCost, int hotelCostm int houses, bool sellHotel, int ID)
    public void OnSellHousesAndHotel_RPC(int tileID, int houseCost, int hotelCost, int houses, bool sellHotel, int ID)
    {
        mPhotonView.RPC("OnSellHousesAndHotel", PhotonTargets.All, tileID, houseCost, hotelCost, houses, sellHotel, ID);
    }

    [PunRPC]
    public void OnSellHousesAndHotel(int tileID, int houseCost, int hotelCost, int houses, bool sellHotel, int ID)
    {
        OnPhotonCallQueue("OnSellHousesAndHotel," + tileID + "," + houseCost + "," + hotelCost + "," + houses + "," + sellHotel.ToString() + "," + ID);
    }

    // OnMortgageCard(int tileID, int ID)
    public void OnMortgageCard_RPC(int tileID, int ID)
    {
        mPhotonView.RPC("OnMortgageCard", PhotonTargets.All, tileID, ID);
    }

    [PunRPC]
    public void OnMortgageCard(int tileID, int ID)
    {
        OnPhotonCallQueue("OnMortgageCard," + tileID + "," + ID);
    }

    // OnRedeemCard(int tileID, int ID)
    public void OnRedeemCard_RPC(int tileIndex, int ID)
    {
        mPhotonView.RPC("OnRedeemCard", PhotonTargets.All, tileIndex, ID);
    }

    [PunRPC]
    public void OnRedeemCard(int tileID, int ID)
    {
        OnPhotonCallQueue("OnRedeemCard," + tileID + "," + ID);
    }

    // OnAuctionSite(int tileID, int ID)
    public void OnAuctionSite_RPC(int tileID, int ID)
    {
        mPhotonView.RPC("OnAuctionSite", PhotonTargets.All, tileID, ID);
    }

    [PunRPC]
    public void OnAuctionSite(int tileID, int ID)
    {
        OnPhotonCallQueue("OnAuctionSite," + tileID + "," + ID);
    }

    // OnBid(int amount, int ID)
    public void OnBid_RPC(int amount, int ID)
    {
        mPhotonView.RPC("OnBid", PhotonTargets.All, amount, ID);
    }

    [PunRPC]
    public void OnBid(int amount, int ID)
    {
        OnPhotonCallQueue("OnBid," + amount + "," + ID);
    }

    // OnFold(int ID)
    public void OnFold_RPC(int ID)
    {
        mPhotonView.RPC("OnFold", PhotonTargets.All, ID);
    }

    [PunRPC]
    public void OnFold(int ID)
    {
        OnPhotonCallQueue("OnFold," + ID);
    }

    // OnAuctionWon(int money, int ID)
    public void OnAuctionWon_RPC(int money, int ID)
    {
        mPhotonView.RPC("OnAuctionWon", PhotonTargets.All, money, ID);
    }

    [PunRPC]
    public void OnAuctionWon(int money, int ID)
    {
        OnPhotonCallQueue("OnAuctionWon," + money + "," + ID);
    }

    // OnPayJail100Fine(int ID)
    public void OnPayJail100Fine_RPC(int ID)
    {
        mPhotonView.RPC("OnPayJail100Fine", PhotonTargets.All, ID);
    }

    [PunRPC]
    public void OnPayJail100Fine(int ID)
    {
        OnPhotonCallQueue("OnPayJail100Fine," + ID);
    }

    // OnUseJailFreeCard(int ID)
    public void OnUseJailFreeCard_RPC(int ID)
    {
        mPhotonView.RPC("OnUseJailFreeCard", PhotonTargets.All, ID);
    }

    [PunRPC]
    public void OnUseJailFreeCard(int ID)
    {
        OnPhotonCallQueue("OnUseJailFreeCard," + ID);
    }

    // OnRedeemAllMortgagedSites(List<Card> cards)
    public void OnRedeemAllMortgagedSites_RPC(int ID, int cost, string cardSyntax)
    {
        mPhotonView.RPC("OnRedeemAllMortgagedSites", PhotonTargets.All, ID, cost, cardSyntax);
    }

    [PunRPC]
    public void OnRedeemAllMortgagedSites(int ID, int cost, string cardSyntax)
    {
        OnPhotonCallQueue("OnRedeemAllMortgagedSites," + ID + "," + cost + "," + cardSyntax);
    }

    // OnKeepSitesMortgaged(int ID, int cost, List<Card> cardsRedeemed)
    public void OnKeepSitesMortgaged_RPC(int ID, int cost, string cardSyntax)
    {
        mPhotonView.RPC("OnKeepSitesMortgaged", PhotonTargets.All, ID, cost, cardSyntax);
    }

    [PunRPC]
    public void OnKeepSitesMortgaged(int ID, int cost, string cardSyntax)
    {
        OnPhotonCallQueue("OnKeepSitesMortgaged," + ID + "," + cost + "," + cardSyntax);
    }

    // OnDeclareBankruptcy(int ID, bool causeOfDC)
    public void OnDeclareBankruptcy_RPC(int ID, bool causeOfDC = false)
    {
        // causeOfDC defaults to false for a voluntary bankruptcy; the disconnect paths pass true.
        mPhotonView.RPC("OnDeclareBankruptcy", PhotonTargets.All, ID, causeOfDC);
    }

    [PunRPC]
    public void OnDeclareBankruptcy(int ID, bool causeOfDC)
    {
        // String concatenation of a bool yields "True" or "False", matching the playback parse.
        OnPhotonCallQueue("OnDeclareBankruptcy," + ID + "," + causeOfDC);
    }

    // OnRepayDebt(int ID)
    public void OnRepayDebt_RPC(int ID)
    {
        mPhotonView.RPC("OnRepayDebt", PhotonTargets.All, ID);
    }

    [PunRPC]
    public void OnRepayDebt(int ID)
    {
        OnPhotonCallQueue("OnRepayDebt," + ID);
    }

    // OnOpenTrading()
    public void OnOpenTrading_RPC()
    {
    }

    /// <summary>
    /// Runs GameManager directly, outside the queue, so it is not held back by a command still
    /// playing.
    /// </summary>
    [PunRPC]
    public void OnOpenTrading()
    {
        mGame.OnOpenTrading();
    }

    // OnCloseTrading()
    public void OnCloseTrading_RPC()
    {
    }

    [PunRPC]
    public void OnCloseTrading()
    {
        mGame.OnCloseTrading();
    }

    // OnEndTurn(bool skipDouble)
    public void OnEndTurn_RPC(bool skipDouble, bool isAfk)
    {
        // Ending a turn goes through the queue so it cannot overtake an action still animating.
        mPhotonView.RPC("OnEndTurn", PhotonTargets.All, skipDouble, isAfk);
    }

    [PunRPC]
    public void OnEndTurn(bool skipDouble, bool isAfk)
    {
        OnPhotonCallQueue("OnEndTurn," + skipDouble + "," + isAfk);
    }

    // Time Out
    public void OnTimeOut_RPC(bool skipDouble, bool isAfk)
    {
        Debug.Log("Sending Time Out RPC Call");
        // The sender's current active player ID is appended to the call.
        mPhotonView.RPC("OnTimeOut", PhotonTargets.All, skipDouble, isAfk, mGame.GetActiveID());
    }

    [PunRPC]
    public void OnTimeOut(bool skipDouble, bool isAfk, int activeID)
    {
        Debug.Log("Recieved Time Out RPC Call");
        OnPhotonCallQueue("OnTimeOut," + skipDouble + "," + isAfk + "," + activeID);
    }

    // Chat
    public void OnSendChat_RPC(int ID, string chatText)
    {
        // Chat skips the queue; OnSendChat below shows it at once even while a game action is
        // playing.
        mPhotonView.RPC("OnSendChat", PhotonTargets.All, ID, chatText);
    }

    [PunRPC]
    public void OnSendChat(int ID, string chatText)
    {
        mGame.OnSendChat(ID, chatText);
    }

    // Photon Queue
    void OnPhotonCallQueue(string call)
    {
        Debugger.Log("OnPhotonCallQueue : " + call + "; QueueCount : " + mPhotonQueue.Count, Debugger.Queue);
        mPhotonQueue.Enqueue(call);
        if (mPhotonQueue.Count == 1)
        {
            OnPlayPhotonCall();
        }
    }

    /// <summary>
    /// Plays the command at the head without removing it, so the queue stays non-empty and new
    /// arrivals wait their turn.
    /// </summary>
    void OnPlayPhotonCall()
    {
        if (mPhotonQueue.Count == 0)
        {
            return;
        }
        string nextJob = mPhotonQueue.Peek();
        Debugger.Log("OnPlayPhotonCall : " + nextJob, Debugger.Queue);
        mExecutedQueueList.Add(nextJob);
        // Field 0 is the command name and the rest are its arguments in sending order.
        string[] arguments = nextJob.Split(',');
        // Each case passes OnPhotonCallComplete to GameManager, which must call it when the action
        // finishes or the queue stops advancing.
        switch (arguments[0])
        {
            // OnRollDice
            case "OnRollDice":
                {
                    int roll1 = int.Parse(arguments[1]);
                    int roll2 = int.Parse(arguments[2]);
                    // Booleans were sent via ToString, so any value other than "True" is read as
                    // false.
                    bool overrideDouble = arguments[3] == "True" ? true : false;
                    mGame.OnRollDisplay(roll1, roll2, overrideDouble, OnPhotonCallComplete);
                    break;
                }
            // OnBuySite
            case "OnBuySite":
                {
                    int tileID = int.Parse(arguments[1]);
                    // The buy call takes no tile itself, so the current tile is set first.
                    mGame.SetCurrentTileID(tileID);
                    mGame.OnBuySite(-1, -1, OnPhotonCallComplete);
                    break;
                }
            // OnBuyStation
            case "OnBuyStation":
                {
                    int tileID = int.Parse(arguments[1]);
                    mGame.SetCurrentTileID(tileID);
                    mGame.OnBuyStation(-1, -1, OnPhotonCallComplete);
                    break;
                }
            // OnBuyUtility
            case "OnBuyUtility":
                {
                    int tileID = int.Parse(arguments[1]);
                    mGame.SetCurrentTileID(tileID);
                    mGame.OnBuyUtility(-1, -1, OnPhotonCallComplete);
                    break;
                }
            // OnPayCC10Fine
            case "OnPayCC10Fine":
                {
                    int playerID = int.Parse(arguments[1]);
                    mGame.OnPayCC10Fine(playerID, OnPhotonCallComplete);
                    break;
                }
            // OnTakeAChance
            case "OnTakeAChance":
                {
                    int playerID = int.Parse(arguments[1]);
                    mGame.OnTakeAChance(playerID, OnPhotonCallComplete);
                    break;
                }
            // OnLoadTrade
            case "OnLoadTrade":
                {
                    int localID = int.Parse(arguments[1]);
                    string incomingCardSyntax = (arguments[2]);
                    int lPMoney = int.Parse(arguments[3]);
                    int remoteID = int.Parse(arguments[4]);
                    string outgoingCardSyntax = (arguments[5]);
                    int rPMoney = int.Parse(arguments[6]);
                    // The receiving side of the trade decides it. If that player is owned on this
                    // client, the trade loads for a local decision.
                    if (mGame.IsLocalPlayerOwned((Game.Owner)remoteID))
                    {
                        mGame.OnLoadTrade(localID, incomingCardSyntax, lPMoney, remoteID, outgoingCardSyntax, rPMoney, OnPhotonCallComplete);
                    }
                    else
                    {
                        List<Card> incoming = mGame.RetrieveCardList(incomingCardSyntax);
                        List<Card> outgoing = mGame.RetrieveCardList(outgoingCardSyntax);

                        // Only the master runs the AI decision, so an AI responds once across all
                        // clients.
                        if (mGame.mPlayers[remoteID].IsAI() && IsMasterClient())
                        {
                            // Null callback here because the AI decision, not the card display,
                            // completes the queued command.
                            mGame.OnPutCardsInTrade(incoming, outgoing, null);
                            mGame.mAI.DecideOnTrade(localID, incoming, lPMoney, remoteID, outgoing, rPMoney, OnPhotonCallComplete);
                        }
                        else
                        {
                            // Other clients only display the offer and release the queue once it
                            // is shown.
                            mGame.OnPutCardsInTrade(incoming, outgoing, OnPhotonCallComplete);
                        }
                    }
                    break;
                }
            // OnAcceptTrade
            case "OnAcceptTrade":
                {
                    string incomingCardSyntax = (arguments[1]);
                    int incomingTransAmt = int.Parse(arguments[2]);
                    int initiatorID = int.Parse(arguments[3]);
                    string outgoingCardSyntax = (arguments[4]);
                    int outgoingTransAmt = int.Parse(arguments[5]);
                    int deciderID = int.Parse(arguments[6]);

                    List<Card> incoming = mGame.RetrieveCardList(incomingCardSyntax);
                    List<Card> outgoing = mGame.RetrieveCardList(outgoingCardSyntax);

                    mGame.OnAcceptTrade(incoming, incomingTransAmt, initiatorID, outgoing, outgoingTransAmt, deciderID, OnPhotonCallComplete);
                    break;
                }
            // OnDeclineTrade
            case "OnDeclineTrade":
                {
                    string incomingCardSyntax = arguments[1];
                    string outgoingCardSyntax = arguments[2];
                    int initiatorID = int.Parse(arguments[3]);
                    int deciderID = int.Parse(arguments[4]);

                    List<Card> incoming = mGame.RetrieveCardList(incomingCardSyntax);
                    List<Card> outgoing = mGame.RetrieveCardList(outgoingCardSyntax);

                    mGame.OnDeclineTrade(incoming, outgoing, initiatorID, deciderID, OnPhotonCallComplete);
                    break;
                }
            // OnBuildHousesAndHotel(int tileID, int houseCost, int hotelCost, int houses, bool buildHotel, int ID)
            case "OnBuildHousesAndHotel":
                {
                    int tileID = int.Parse(arguments[1]);
                    int houseCost = int.Parse(arguments[2]);
                    int hotelCost = int.Parse(arguments[3]);
                    int houses = int.Parse(arguments[4]);
                    bool buildHotel = arguments[5] == "True" ? true : false;
                    int ID = int.Parse(arguments[6]);
                    // The tile ID doubles as the index into the board's tile array, so it must be
                    // in range.
                    mGame.OnBuildHousesAndHotel(mGame.mBoard.mTiles[tileID], tileID, houseCost, hotelCost, houses, buildHotel, ID, OnPhotonCallComplete);
                    break;
                }
            // OnSellHousesAndHotel(int tileID, int houseCost, int hotelCostm int houses, bool sellHotel, int ID)
            case "OnSellHousesAndHotel":
                {
                    int tileID = int.Parse(arguments[1]);
                    int houseCost = int.Parse(arguments[2]);
                    int hotelCost = int.Parse(arguments[3]);
                    int houses = int.Parse(arguments[4]);
                    bool sellHotel = arguments[5] == "True" ? true : false;
                    int ID = int.Parse(arguments[6]);
                    mGame.OnSellHousesAndHotel(mGame.mBoard.mTiles[tileID], tileID, houseCost, hotelCost, houses, sellHotel, ID, OnPhotonCallComplete);
                    break;
                }
            // OnMortgageCard(int tileID, int ID)
            case "OnMortgageCard":
                {
                    int tileID = int.Parse(arguments[1]);
                    int ID = int.Parse(arguments[2]);
                    mGame.OnMortgageCard(mGame.mBoard.mTiles[tileID], ID, OnPhotonCallComplete);
                    break;
                }
            // OnRedeemCard(int tileID, int ID)
            case "OnRedeemCard":
                {
                    int tileID = int.Parse(arguments[1]);
                    int ID = int.Parse(arguments[2]);
                    mGame.OnRedeemCard(mGame.mBoard.mTiles[tileID], ID, OnPhotonCallComplete);
                    break;
                }
            // OnAuctionSite(int tileID, int ID)
            case "OnAuctionSite":
                {
                    int tileID = int.Parse(arguments[1]);
                    int ID = int.Parse(arguments[2]);
                    mGame.OnAuctionSite(mGame.mBoard.mTiles[tileID], tileID, ID, OnPhotonCallComplete);
                    break;
                }
            // OnBid(int amount, int ID)
            case "OnBid":
                {
                    int amount = int.Parse(arguments[1]);
                    int ID = int.Parse(arguments[2]);
                    mGame.OnBid(amount, ID, OnPhotonCallComplete);
                    break;
                }
            // OnFold(int ID)
            case "OnFold":
                {
                    int ID = int.Parse(arguments[1]);
                    mGame.OnFold(ID, OnPhotonCallComplete);
                    break;
                }
            // OnAuctionWon(int money, int ID)
            case "OnAuctionWon":
                {
                    int money = int.Parse(arguments[1]);
                    int ID = int.Parse(arguments[2]);
                    mGame.OnAuctionWon(money, ID, OnPhotonCallComplete);
                    break;
                }
            // OnPayJail100Fine(int ID)
            case "OnPayJail100Fine":
                {
                    int ID = int.Parse(arguments[1]);
                    mGame.OnPayJail100Fine(ID, OnPhotonCallComplete);
                    break;
                }
            // OnUseJailFreeCard(int ID)
            case "OnUseJailFreeCard":
                {
                    int ID = int.Parse(arguments[1]);
                    mGame.OnUseJailFreeCard(ID, OnPhotonCallComplete);
                    break;
                }
            // OnRedeemAllMortgagedSites(int ID, int cost, string cardSyntax)
            case "OnRedeemAllMortgagedSites":
                {
                    int ID = int.Parse(arguments[1]);
                    int cost = int.Parse(arguments[2]);
                    string cardSyntax = arguments[3];
                    mGame.OnRedeemAllMortgagedSites(ID, cost, mGame.RetrieveCardList(cardSyntax), OnPhotonCallComplete);
                    break;
                }
            // OnKeepSitesMortgaged(int ID, int cost, string cardSyntax)
            case "OnKeepSitesMortgaged":
                {
                    int ID = int.Parse(arguments[1]);
                    int cost = int.Parse(arguments[2]);
                    string cardSyntax = arguments[3];
                    mGame.OnKeepSitesMortgaged(ID, cost, mGame.RetrieveCardList(cardSyntax), OnPhotonCallComplete);
                    break;
                }
            // OnDeclareBankruptcy(int ID, bool causeOfDC)
            case "OnDeclareBankruptcy":
                {
                    int ID = int.Parse(arguments[1]);
                    bool causeOfDC = arguments[2] == "True" ? true : false;
                    // Also reached from the master's disconnect broadcast, with causeOfDC true.
                    mGame.OnDeclareBankruptcy(ID, causeOfDC, OnPhotonCallComplete);
                    break;
                }
            // OnRepayDebt(int ID)
            case "OnRepayDebt":
                {
                    int ID = int.Parse(arguments[1]);
                    mGame.OnRepayDebt(ID, OnPhotonCallComplete);
                    break;
                }
            // OnEndTurn(bool skipDouble)
            case "OnEndTurn":
                {
                    bool skipDouble = arguments[1] == "True" ? true : false;
                    bool isAfk = arguments[2] == "True" ? true : false;
                    mGame.OnEndTurn(skipDouble, isAfk, OnPhotonCallComplete);
                    break;
                }
            case "OnTimeOut":
                {
                    Debug.Log("On Play Timeout RPC");
                    bool skipDouble = arguments[1] == "True" ? true : false;
                    bool isAfk = arguments[2] == "True" ? true : false;
                    int activeID = int.Parse(arguments[3]);
                    Debug.Log("Is Drawing Card: " + mGame.mIsDrawingCard);
                    // While a card is being drawn, the timeout is deferred until the draw ends.
                    if (!mGame.mIsDrawingCard)
                    {
                        mGame.OnTimeOut(skipDouble, isAfk, OnPhotonCallComplete);
                    }
                    else
                    {
                        // The static flag records the pending timeout, and WaitForDrawCardToEnd
                        // clears it in its pay-or-chance branch.
                        GameManager.mTimedOut = true;
                        StartCoroutine(WaitForDrawCardToEnd(skipDouble, OnPhotonCallComplete));
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Holds the queue until a card draw finishes. If the pay-or-chance choice is showing, it ends
    /// the turn at once instead.
    /// </summary>
    IEnumerator WaitForDrawCardToEnd(bool skipDouble, JobQueueComplete OnPhotonCallComplete)
    {
        Debug.Log("WaitForDrawCardToEnd");
        // Stored statically for whatever ends the turn after the draw.
        GameManager.mJailSkipDouble = skipDouble;
        if (mGame.mBoard.mBoardUI.mPayOrTakeChanceWindow.activeInHierarchy)
        {
            Debug.Log("PayOrTakeAChanceWindowOpen");
            GameManager.mTimedOut = false;
            // The choice window would block the draw from finishing, so the turn is ended directly
            // and the timeout flag is cleared first.
            mGame.EndTurn(true);
            if (OnPhotonCallComplete != null)
            {
                OnPhotonCallComplete();
            }
        }
        else
        {
            // Polled once a second; this branch only releases the queue and does not itself end
            // the turn.
            while (mGame.mIsDrawingCard)
            {
                Debug.Log("Still drawing");
                yield return new WaitForSeconds(1f);
            }
            Debug.Log("Done drawing");
            if (OnPhotonCallComplete != null)
            {
                OnPhotonCallComplete();
            }
        }
    }
    /// <summary>
    /// Callback handed to every queued GameManager call: removes the finished head, then plays the
    /// next entry, if any.
    /// </summary>
    public void OnPhotonCallComplete()
    {
        string jobDone = string.Empty;
        // Guarded so a completion with an empty queue does nothing and OnPlayPhotonCall returns at
        // once.
        if (mPhotonQueue.Count != 0)
        {
            jobDone = mPhotonQueue.Dequeue();
        }
        Debugger.Log("OnPhotoCallComplete : " + jobDone, Debugger.Queue);
        OnPlayPhotonCall();
    }

    // OfflineMode features;
    public void LoadFakePlayer_RPC(PlayFabManager.FakePlayerData player, int index)
    {
        Debug.Log("LoadedFakePlayer: " + index);
        if (IsInRoom())
        {
            // Goes to Others only; the local UI is updated by the FoundPlayer call below.
            SharePlayerInfo_RPC(player.name, player.mode, player.id, index);
            ShareFakePlayerInfo_RPC(player.name, player.mode, player.id, index);
        }
        else
        {
            ShareFakePlayerInfo(player.name, player.mode, player.id, index);
        }
        mGame.mUIManager.FoundPlayer(player.name, player.mode, player.id, index);
    }

    void ShareFakePlayerInfo_RPC(string name, string mode, string id, int index)
    {
        // Targets All, so this client records the fake player too.
        mPhotonView.RPC("ShareFakePlayerInfo", PhotonTargets.All, name, mode, id, index);
    }

    [PunRPC]
    public void ShareFakePlayerInfo(string name, string mode, string id, int index)
    {
        // Sized by the chosen player count when no room allocation happened yet, as in offline
        // mode.
        if (mPhotonPlayers == null)
        {
            Debug.Log("Init mPhotonPlayers");
            mPhotonPlayers = new PhotonPlayerProfiles[mGame.mPlayerCount];
        }
        // Recorded so OnMasterClientSwitched can move AI control of this seat to the new master.
        mFakePlayerIDs.Add(index);
        // Fake players with no name show as "Guest".
        mPhotonPlayers[index].name = (name == null || name == string.Empty) ? "Guest" : name;

        GetPhoto(index, mode, id);
    }

    /// <summary>
    /// Starts without waiting for a full room, using the same 2-second profile fetch and 4-second
    /// start delays as the normal path.
    /// </summary>
    public void ForceStartMatch()
    {
        mMatchReady = true;
        mGame.mUIManager.mLeaveMMScreen.SetActive(false);
        Debug.Log("ForceStartMatch");
        Invoke("FetchAllPlayers_RPC", 2f);
        Invoke("ForceCallStartMatch", 4f);
    }

    /// <summary>
    /// Drops the server connection, then joins a room in PUN's offline mode, where no server is
    /// involved.
    /// </summary>
    public void SetOfflineMode()
    {
        Disconnect();
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.JoinRandomRoom();
    }
}
