// Game server stand-in: the Photon relay (url_photon of the version file, a WebSocket at /photon/ on this server's
// port). It holds lobbies and rooms with their custom properties and passes RPCs, player custom properties, joins,
// leaves and master-client changes between the clients of a room. One JSON object a WebSocket message: the client
// sends {"op": ...}, the relay answers and tells with {"ev": ...}. Property values travel as the client encoded them
// (the relay only compares and stores them); a null value removes its key.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class Relay
    {
        sealed class Peer
        {
            public WebSocket Socket;
            public Task Sent = Task.CompletedTask;
            public string Lobby;
            public Room Room;
            public int Actor;
            public JObject Props = new JObject();
        }

        sealed class Room
        {
            public string Name, Lobby;
            public int Max, LastActor, Master;
            public bool Open = true, Visible = true;
            public JObject Props = new JObject();
            public string[] LobbyProps = new string[0];
            public readonly List<Peer> Peers = new List<Peer>();
        }

        readonly object gate = new object();
        readonly List<Peer> peers = new List<Peer>();
        readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();

        /// <summary>Serves one client's WebSocket until it closes; a client gone leaves its room.</summary>
        public async Task Serve(HttpListenerContext context)
        {
            var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            var peer = new Peer { Socket = socket };
            lock (gate) peers.Add(peer);
            Console.WriteLine("photon: client connected");
            var buffer = new byte[8192];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var text = new StringBuilder();
                    WebSocketReceiveResult got;
                    do
                    {
                        got = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                        if (got.MessageType == WebSocketMessageType.Close) break;
                        text.Append(Encoding.UTF8.GetString(buffer, 0, got.Count));
                    } while (!got.EndOfMessage);
                    if (got.MessageType == WebSocketMessageType.Close) break;
                    Handle(peer, JObject.Parse(text.ToString()));
                }
            }
            catch (Exception) { }
            lock (gate)
            {
                Leave(peer, false);
                peers.Remove(peer);
            }
            Console.WriteLine("photon: client gone");
            try { await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); } catch (Exception) { }
        }

        void Handle(Peer peer, JObject m)
        {
            var op = (string)m["op"];
            Console.WriteLine("photon: " + op + (peer.Room != null ? " in " + peer.Room.Name + " by " + peer.Actor : ""));
            lock (gate)
            {
                // A client joining or creating a room brings its player properties.
                if (m["player_props"] != null && peer.Room == null) peer.Props = (JObject)m["player_props"];
                switch (op)
                {
                    case "join_lobby":
                        peer.Lobby = (string)m["lobby"] ?? "";
                        Send(peer, new JObject { { "ev", "joined_lobby" }, { "lobby", peer.Lobby } });
                        Send(peer, RoomList(peer.Lobby));
                        break;
                    case "leave_lobby":
                        peer.Lobby = null;
                        Send(peer, new JObject { { "ev", "left_lobby" } });
                        break;
                    case "create":
                        if (rooms.ContainsKey((string)m["name"]))
                            Send(peer, new JObject { { "ev", "create_failed" }, { "code", 32766 }, { "message", "A game with the specified id already exist." } });
                        else Create(peer, m);
                        break;
                    case "join_or_create":
                        {
                            Room room;
                            if (!rooms.TryGetValue((string)m["name"], out room)) Create(peer, m);
                            else if (room.Open && room.Peers.Count < room.Max) Join(peer, room);
                            else Send(peer, new JObject { { "ev", "join_failed" }, { "code", 32765 }, { "message", "Game full" } });
                        }
                        break;
                    case "join_random":
                        {
                            // Open, visible rooms of the lobby whose properties hold every expected value; the fullest first.
                            var expected = (JObject)m["props"] ?? new JObject();
                            var max = (int?)m["max"] ?? 0;
                            var room = rooms.Values.Where(r => r.Lobby == ((string)m["lobby"] ?? "") && r.Open && r.Visible && r.Peers.Count < r.Max
                                    && (max == 0 || r.Max == max) && expected.Properties().All(p => JToken.DeepEquals(r.Props[p.Name], p.Value)))
                                .OrderByDescending(r => r.Peers.Count).FirstOrDefault();
                            if (room == null) Send(peer, new JObject { { "ev", "random_failed" }, { "code", 32760 }, { "message", "No match found" } });
                            else Join(peer, room);
                        }
                        break;
                    case "leave":
                        Leave(peer, true);
                        break;
                    case "room_open":
                        if (peer.Room != null)
                        {
                            peer.Room.Open = (bool)m["open"];
                            Lists(peer.Room.Lobby);
                        }
                        break;
                    case "set_props":
                        foreach (var p in ((JObject)m["props"]).Properties())
                        {
                            if (p.Value.Type == JTokenType.Null) peer.Props.Remove(p.Name);
                            else peer.Props[p.Name] = p.Value;
                        }
                        if (peer.Room != null)
                            foreach (var other in peer.Room.Peers.Where(x => x != peer))
                                Send(other, new JObject { { "ev", "props" }, { "actor", peer.Actor }, { "props", m["props"] } });
                        break;
                    case "rpc":
                        if (peer.Room != null)
                        {
                            var target = (string)m["target"];
                            var to = peer.Room.Peers.Where(x => x != peer);
                            if (target == "MasterClient") to = to.Where(x => x.Actor == peer.Room.Master);
                            foreach (var other in to.ToList())
                                Send(other, new JObject { { "ev", "rpc" }, { "actor", peer.Actor }, { "view", m["view"] }, { "method", m["method"] }, { "args", m["args"] } });
                        }
                        break;
                }
            }
        }

        void Create(Peer peer, JObject m)
        {
            var room = new Room
            {
                Name = (string)m["name"], Lobby = (string)m["lobby"] ?? "", Max = (int?)m["max"] ?? 0,
                Open = (bool?)m["open"] ?? true, Visible = (bool?)m["visible"] ?? true,
                Props = (JObject)m["props"] ?? new JObject(), LobbyProps = m["lobby_props"] == null ? new string[0] : m["lobby_props"].ToObject<string[]>(),
            };
            if (room.Max == 0) room.Max = 255;
            rooms[room.Name] = room;
            Send(peer, new JObject { { "ev", "created" } });
            Join(peer, room);
        }

        // The joining client gets the room and its players; the others get the new player.
        void Join(Peer peer, Room room)
        {
            peer.Lobby = null;
            peer.Room = room;
            peer.Actor = ++room.LastActor;
            room.Peers.Add(peer);
            if (room.Peers.Count == 1) room.Master = peer.Actor;
            Send(peer, new JObject
            {
                { "ev", "joined" }, { "name", room.Name }, { "max", room.Max }, { "open", room.Open }, { "props", room.Props },
                { "actor", peer.Actor }, { "master", room.Master },
                { "players", new JArray(room.Peers.Select(p => new JObject { { "actor", p.Actor }, { "props", p.Props } })) },
            });
            foreach (var other in room.Peers.Where(x => x != peer))
                Send(other, new JObject { { "ev", "player_joined" }, { "actor", peer.Actor }, { "props", peer.Props } });
            Lists(room.Lobby);
        }

        // The others get the player gone and the master client (the next player when the master left); an empty room
        // is gone at once.
        void Leave(Peer peer, bool answer)
        {
            var room = peer.Room;
            if (room == null)
            {
                if (answer) Send(peer, new JObject { { "ev", "left_room" } });
                return;
            }
            var actor = peer.Actor;
            room.Peers.Remove(peer);
            peer.Room = null;
            peer.Actor = 0;
            peer.Props = new JObject();
            if (room.Peers.Count == 0) rooms.Remove(room.Name);
            else if (room.Master == actor) room.Master = room.Peers[0].Actor;
            foreach (var other in room.Peers)
                Send(other, new JObject { { "ev", "player_left" }, { "actor", actor }, { "master", room.Master } });
            if (answer) Send(peer, new JObject { { "ev", "left_room" } });
            Lists(room.Lobby);
        }

        JObject RoomList(string lobby)
        {
            return new JObject
            {
                { "ev", "room_list" },
                { "rooms", new JArray(rooms.Values.Where(r => r.Lobby == lobby && r.Visible && r.Open).Select(r => new JObject
                    {
                        { "name", r.Name }, { "open", r.Open }, { "players", r.Peers.Count }, { "max", r.Max },
                        { "props", new JObject(r.Props.Properties().Where(p => r.LobbyProps.Contains(p.Name))) },
                    })) },
            };
        }

        // The clients in a lobby get its room list again when a room of it changes.
        void Lists(string lobby)
        {
            var list = RoomList(lobby);
            foreach (var p in peers.Where(x => x.Lobby == lobby)) Send(p, list);
        }

        // Sent in order, one after the other, without holding the caller.
        static void Send(Peer peer, JObject message)
        {
            var bytes = Encoding.UTF8.GetBytes(message.ToString(Formatting.None));
            peer.Sent = peer.Sent.ContinueWith(async _ =>
            {
                try { if (peer.Socket.State == WebSocketState.Open) await peer.Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None); }
                catch (Exception) { }
            }).Unwrap();
        }
    }
}
