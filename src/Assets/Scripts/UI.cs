/*
 * Serializable holder of the ScreenID enum, whose values name UI screens such as title,
 * matchmaking, private-room steps, connection errors, settings and help.
 */
using UnityEngine;


namespace GARTAREN.Eleven.Monopoly {

  [System.Serializable]
  public class UI {

    public enum ScreenID {
      Title, VersusPlayer, MatchMaker, Game, Pause, PostGame, Exit,
      ProfileEdit,
      CreateOrJoinPrivateRoom, CreatingRoom, RoomCreationFailed, PrivateRoomCreated, WaitingForOthers,
      JoinPrivateRoom, JoiningRoom, InvalidRoomCode, NoInternet,
      Settings, LostConnection,
      ProfileCreate, UpdateGame, Help, Help2
    };

  }

}
