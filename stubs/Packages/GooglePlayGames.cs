// Stand-in for Google Play Games' real-time rooms. No server can be had here: the room is kept in
// memory, the other player is played by the host (PeerJoin, PeerSend, PeerLeave), and every
// message sent writes a line to standard output.
using System.Collections.Generic;
using System.Text;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        /// <summary>
        /// The player's own name, a host setting.
        /// </summary>
        public static string playername = "Player";
        public static PlayGamesPlatform Instance = new PlayGamesPlatform();

        public RealTimeMultiplayerClient RealTime = new RealTimeMultiplayerClient();
    }
}

namespace GooglePlayGames.BasicApi
{
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Participant
    {
        public string ParticipantId { get; private set; }
        public string DisplayName { get; private set; }

        public Participant(string participantid, string displayname)
        {
            ParticipantId = participantid;
            DisplayName = displayname;
        }
    }

    public interface RealTimeMultiplayerListener
    {
        void OnRoomSetupProgress(float percent);
        void OnRoomConnected(bool success);
        void OnLeftRoom();
        void OnParticipantLeft(Participant participant);
        void OnPeersConnected(string[] participantIds);
        void OnPeersDisconnected(string[] participantIds);
        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }

    public class RealTimeMultiplayerClient
    {
        RealTimeMultiplayerListener listener;
        Participant self, other;

        // Opens a room and waits for the other player.
        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            this.listener = listener;
            self = new Participant("p1", PlayGamesPlatform.playername);
            other = null;
            Engine.Say("quick game: waiting for an opponent");
            listener.OnRoomSetupProgress(20);
        }

        public void SendMessageToAll(bool reliable, byte[] data)
        {
            Engine.Say("sent " + (reliable ? "reliable " : "unreliable ") + Encoding.UTF8.GetString(data));
        }

        public void LeaveRoom()
        {
            Engine.Say("left room");
            RealTimeMultiplayerListener left = listener;
            listener = null;
            other = null;
            if (left != null)
            {
                left.OnLeftRoom();
            }
        }

        public Participant GetSelf()
        {
            return self;
        }

        public List<Participant> GetConnectedParticipants()
        {
            return new List<Participant> { self, other };
        }

        /// <summary>
        /// The other player joins the open room, which connects.
        /// </summary>
        public void PeerJoin(string name)
        {
            if (listener == null)
            {
                Engine.Say("no room is open");
                return;
            }
            other = new Participant("p2", name);
            listener.OnPeersConnected(new string[] { other.ParticipantId });
            listener.OnRoomConnected(true);
        }

        // A message from the other player.
        public void PeerSend(bool reliable, string json)
        {
            if (listener != null && other != null)
            {
                listener.OnRealTimeMessageReceived(reliable, other.ParticipantId, Encoding.UTF8.GetBytes(json));
            }
        }

        public void PeerLeave()
        {
            if (listener != null && other != null)
            {
                string id = other.ParticipantId;
                other = null;
                listener.OnPeersDisconnected(new string[] { id });
            }
        }
    }
}
