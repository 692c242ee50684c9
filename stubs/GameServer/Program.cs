// Stand-in for the GarnoVik game server: a plain program, not the real server. It answers the HTTP calls the client makes
// (game status and version, sign-up, login, commands) and the socket events it emits, the latter over a WebSocket on the
// same port at /socket.io/ in the SocketIO stand-in's wire format: one text message per event, {"event":..,"data":..},
// and {"ack":id,"data":..} when the sender asked for an ack. Commands are numbered by the game's own CMD enum.
// It keeps the players' game states, replays, big-map moves and chat in memory; each new player starts as a copy of the
// data file (data/gamestate.json, a game state as GameStateVP400 reads it) under its own id. The big-map sector cells hold
// the players' nodes, plus the nodes that bigmap.json beside the data file lists ({"c":[cell..]}, as the cells are sent);
// such a node, attacked, defends a copy of the data file's village.
// The tutorial's first battle is fought against the base in tutorial.json beside the data file.
// A battle map the debug menu opens by name is the level file of that name the menu saved (Assets/_maps/recently_saved/
// under the working directory, as the client writes it) or else the one in npc/ beside the data file (the NPC table's).
// usage: GameServer [--port N] [--data FILE]   (port 18001 and the data file beside the program by default)
using System.Globalization;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using GarnoVik.Game;

int port = 18001;
string dataFile = Path.Combine(AppContext.BaseDirectory, "data", "gamestate.json");
for (int i = 0; i < args.Length; i += 2)
{
    if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[i + 1]);
    else if (args[i] == "--data" && i + 1 < args.Length) dataFile = args[i + 1];
    else { Console.Error.WriteLine("usage: GameServer [--port N] [--data FILE]"); return 2; }
}

string bigMapFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), "bigmap.json");
var server = new GameServer(File.ReadAllText(dataFile), File.Exists(bigMapFile) ? File.ReadAllText(bigMapFile) : "{\"c\":[]}");
string tutorialFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), "tutorial.json");
if (File.Exists(tutorialFile)) server.tutorial = File.ReadAllText(tutorialFile);
server.levels = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), "npc");
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"GameServer on http://127.0.0.1:{port}/ and ws://127.0.0.1:{port}/socket.io/, players seeded from {dataFile}");
while (true)
{
    HttpListenerContext context = await listener.GetContextAsync();
    _ = Task.Run(() => server.handle(context));
}

partial class GameServer
{
    const string GameVersion = "0.0.6";
    const int ChatHistorySize = 100;
    // a big-map sector is 15x15 tiles; sector ids run row by row, as Constants.BIG_MAP_SECTOR_GRID_SPACE counts them
    const int SectorSideTiles = 15;
    static readonly int SectorsPerRow = (int)Math.Ceiling(1455 / 15.0) + 2;

    readonly object sync = new object();
    readonly string seed;
    // the enemy base of the tutorial's first battle (data/tutorial.json)
    public string tutorial = "{}";
    // the NPC table's level files (npc/ beside the data file)
    public string levels;
    readonly Dictionary<string, JsonObject> players = new Dictionary<string, JsonObject>();
    readonly Dictionary<string, string> onlineUntil = new Dictionary<string, string>();
    readonly Dictionary<string, JsonNode> replays = new Dictionary<string, JsonNode>();
    readonly Dictionary<string, JsonNode> moves = new Dictionary<string, JsonNode>();
    readonly List<JsonNode> chat = new List<JsonNode>();
    readonly List<Socket> sockets = new List<Socket>();
    readonly Dictionary<int, JsonNode> bigMapCells = new Dictionary<int, JsonNode>();
    // ids the server gives to what the client makes, far above the ids of the game states and of the client's battle
    // units (AdminID's, from 1000000)
    int nextEntityID = 100000000;

    public GameServer(string seedGameState, string bigMap)
    {
        JsonNode.Parse(seedGameState).AsObject();
        seed = seedGameState;
        foreach (JsonNode cell in JsonNode.Parse(bigMap)["c"].AsArray())
            bigMapCells[num(cell["i"])] = cell;
    }

    static long now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

    static string str(JsonNode n) { return n == null ? null : n.ToString(); }

    static string brief(string text) { return text.Length > 160 ? text.Substring(0, 160) + "..." : text; }

    static int num(JsonNode n)
    {
        double d;
        return n != null && double.TryParse(n.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
    }

    void newPlayer(string uid)
    {
        players[uid] = seeded(uid);
    }

    JsonObject seeded(string uid)
    {
        JsonObject gs = JsonNode.Parse(seed).AsObject();
        gs["pi"]["pid"] = uid;
        long shift = now() - num(gs["meta"]?["s"]);
        if (gs["meta"]?["s"] != null) shiftTimes(gs, shift);
        return gs;
    }

    // A node that bigmap.json lists defends a copy of the seed's village, under the node's id, type, level, name and place.
    JsonObject nodeGameState(string id)
    {
        JsonNode node = bigMapCells.Values.SelectMany(c => c["n"]?.AsArray() ?? new JsonArray()).FirstOrDefault(n => str(n["_id"]) == id);
        if (node == null) return null;
        JsonObject gs = seeded(id);
        foreach (string key in new[] { "t", "l" }) gs["pi"][key] = str(node[key]);
        gs["pi"]["pn"] = str(node["n"]);
        gs["pi"]["m"] = node["m"].DeepClone();
        return gs;
    }

    // The battle map of a level file: one the debug menu saved, else the NPC table's.
    JsonObject levelGameState(string name)
    {
        foreach (string file in new[] { Path.Combine("Assets", "_maps", "recently_saved", name + ".json"), Path.Combine(levels, name + ".json") })
            if (File.Exists(file)) return JsonNode.Parse(File.ReadAllText(file)).AsObject();
        return null;
    }

    // The seed's times count from its meta.s; a new player's count from the moment it signs up.
    static void shiftTimes(JsonNode node, long shift)
    {
        if (node is JsonArray array) foreach (JsonNode item in array) shiftTimes(item, shift);
        if (!(node is JsonObject obj)) return;
        foreach (string key in obj.Select(p => p.Key).ToList())
        {
            if ((key == "ct" || key == "sct" || key == "ua") && num(obj[key]) > 0) obj[key] = (num(obj[key]) + shift).ToString();
            else shiftTimes(obj[key], shift);
        }
    }

    public async Task handle(HttpListenerContext context)
    {
        try
        {
            string path = context.Request.Url.AbsolutePath;
            if (path == "/socket.io/" && context.Request.IsWebSocketRequest)
            {
                await serveSocket(context);
                return;
            }
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            int status;
            string answer;
            lock (sync) answer = route(context.Request, path, body, out status);
            Console.WriteLine($"{context.Request.HttpMethod} {path} {brief(body)} -> {status}");
            await reply(context.Response, status, answer);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            try { await reply(context.Response, 500, "{}"); } catch (Exception) { }
        }
    }

    static async Task reply(HttpListenerResponse response, int status, string body)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        response.StatusCode = status;
        response.ContentType = "application/json";
        response.ContentLength64 = bytes.Length;
        await response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
        response.Close();
    }

    string route(HttpListenerRequest request, string path, string body, out int status)
    {
        status = 200;
        switch (path)
        {
            case "/api/v1/game/status":
                return new JsonObject { ["v"] = GameVersion, ["mct"] = "0", ["s"] = now().ToString() }.ToJsonString();
            case "/api/v1/game/version":
                return new JsonObject { ["v"] = GameVersion }.ToJsonString();
            case "/servertime":
                return new JsonObject { ["s"] = now().ToString() }.ToJsonString();
            case "/api/v1/users/signup":
                string uid = Guid.NewGuid().ToString("N");
                newPlayer(uid);
                return new JsonObject { ["token"] = Guid.NewGuid().ToString("N"), ["uid"] = uid }.ToJsonString();
            case "/api/v1/users/login":
                string loginUid = request.Headers["uid"];
                // players live in memory only: one signed up before a restart of the server is seeded again
                if (loginUid == null) status = 404;
                else if (!players.ContainsKey(loginUid)) newPlayer(loginUid);
                return "{}";
            case "/api/v1/cmd":
                return command(JsonNode.Parse(body)["cmd"], request.Headers["uid"], out status);
        }
        status = 404;
        return "{}";
    }

    string command(JsonNode cmdN, string uid, out int status)
    {
        status = 200;
        CMD cmd = (CMD)int.Parse(cmdN["c"].ToString());
        string args = str(cmdN["a"]) ?? "";
        string firstArg = args.Split(',')[0];
        string villageReply = villageCommand(cmd, uid, args.Split(','));
        if (villageReply != null) return villageReply;
        string stockReply = stockCommand(cmd, uid, args.Split(','));
        if (stockReply != null) return stockReply;
        switch (cmd)
        {
            case CMD.GetPlayerGameState:
                JsonObject gs;
                if (!players.TryGetValue(firstArg, out gs) && (gs = nodeGameState(firstArg)) == null && (gs = levelGameState(firstArg)) == null) { status = 404; return "{}"; }
                caravansArrived(firstArg, gs, null);
                basesMoved();
                if (players.ContainsKey(firstArg)) produce(gs, now());
                JsonObject sent = gs.DeepClone().AsObject();
                if (sent["meta"] == null) sent["meta"] = new JsonObject { ["vp"] = "4.00", ["sd"] = "0" };
                sent["meta"]["s"] = startClock(uid).ToString();
                return sent.ToJsonString();
            case CMD.GetTutorialGameState:
                return tutorial;
            case CMD.GetReplay:
                JsonNode replay;
                if (!replays.TryGetValue(firstArg, out replay)) { status = 404; return "{}"; }
                return replay.ToJsonString();
            case CMD.GetBigMapCellState:
                return new JsonObject { ["c"] = cells(args.Split(',', StringSplitOptions.RemoveEmptyEntries)) }.ToJsonString();
            case CMD.EndBattle:
                endBattle(JsonNode.Parse(args));
                return "{}";
            case CMD.DebugQuestStatus:
                if (players.TryGetValue(uid ?? "", out gs)) gs["qst"] = JsonNode.Parse(args);
                return "{}";
            case CMD.ChangeName:
                if (players.TryGetValue(uid ?? "", out gs)) gs["pi"]["pn"] = args;
                return "{}";
            case CMD.AddResource:
                return players.TryGetValue(uid ?? "", out gs) ? addResource(gs, args.Split(',')) : "{}";
            case CMD.SetReplaysState:
                return players.TryGetValue(uid ?? "", out gs) ? setReplaysState(gs, args.Split(',')) : "{}";
            case CMD.MoveBuilding:
                return players.TryGetValue(uid ?? "", out gs) ? moveBuilding(gs, args.Split(',')) : "{}";
        }
        return "{}";
    }

    // The amounts (gold, food, gems; negative ones take) join the player's resources; the reply holds the resources, as
    // CMDCheck.AddResource compares them with the client's.
    static string addResource(JsonObject gs, string[] amounts)
    {
        JsonNode pi = gs["pi"];
        string[] keys = { "g", "f", "ge" };
        for (int i = 0; i < keys.Length && i < amounts.Length; i++)
            pi[keys[i]] = Math.Max(0, num(pi[keys[i]]) + int.Parse(amounts[i], CultureInfo.InvariantCulture)).ToString();
        JsonObject resources = new JsonObject();
        foreach (string key in new[] { "g", "f", "ge", "ma" }) resources[key] = str(pi[key]) ?? "0";
        return new JsonObject { ["r"] = resources }.ToJsonString();
    }

    // A loot march home (a resource move) that has arrived leaves a caravan in the player's game state under the move's id,
    // as the client puts it in the village when the march arrives; one the client collects has arrived by its clock.
    // Each chest of the loot (the move's ch) leaves a chest kart caravan of its own, under a new id.
    // A caravan lasts its cart's LifeTime (CartModel), a Resource Kart's by the resources it carries.
    void caravansArrived(string uid, JsonObject gs, string collectedID)
    {
        if (!(gs["c"] is JsonArray)) gs["c"] = new JsonArray();
        foreach (JsonNode move in moves.Values.Where(m => num(m["t"]) == (int)TID.TID_BIG_MAP_MOVABLE_RESOURCE && str(m["did"]) == uid
            && (num(m["ct"]) <= now() || str(m["i"]) == collectedID)).ToList())
        {
            moves.Remove(str(move["i"]));
            foreach (JsonNode chest in move["ch"] as JsonArray ?? new JsonArray())
            {
                TID kart = num(chest["t"]) == (int)TID.TID_CHEST_UNITS ? TID.TID_CHEST_UNITS_KART : TID.TID_CHEST_BUILDING_KART;
                gs["c"].AsArray().Add(new JsonObject { ["i"] = (nextEntityID++).ToString(), ["ct"] = (num(move["ct"]) + lifeTime(kart, null)).ToString(),
                    ["t"] = ((int)kart).ToString(), ["tt"] = str(chest["t"]), ["cl"] = str(chest["l"]) });
            }
            JsonNode loot = move["r"];
            if (num(loot?["g"]) + num(loot?["f"]) + num(loot?["ge"]) <= 0) continue;
            gs["c"].AsArray().Add(new JsonObject { ["i"] = str(move["i"]), ["t"] = ((int)TID.TID_RESOURCE_KART).ToString(), ["ct"] = (num(move["ct"]) + lifeTime(TID.TID_RESOURCE_KART, loot)).ToString(),
                ["g"] = num(loot["g"]).ToString(), ["f"] = num(loot["f"]).ToString(), ["ge"] = num(loot["ge"]).ToString() });
        }
    }

    //Replays in state from move to state to; the reply lists every replay with its state.
    static string setReplaysState(JsonObject gs, string[] args)
    {
        JsonArray reply = new JsonArray();
        foreach (JsonNode replay in gs["ry"] as JsonArray ?? new JsonArray())
        {
            if (str(replay["s"]) == args[0] && args.Length > 1) replay["s"] = args[1];
            reply.Add(new JsonObject { ["i"] = str(replay["i"]), ["s"] = str(replay["s"]) });
        }
        return new JsonObject { ["ry"] = reply }.ToJsonString();
    }

    void endBattle(JsonNode battle)
    {
        JsonNode longReplay = battle["ry"]?["lry"];
        JsonNode shortReplay = battle["ry"]?["sry"];
        if (longReplay != null && longReplay["i"] != null)
            replays[str(longReplay["i"])] = longReplay.DeepClone();
        if (shortReplay == null)
            return;
        foreach (string pid in new[] { str(battle["ai"]), str(battle["di"]) }.Distinct())
        {
            JsonObject gs;
            if (pid == null || !players.TryGetValue(pid, out gs)) continue;
            if (!(gs["ry"] is JsonArray)) gs["ry"] = new JsonArray();
            JsonNode copy = shortReplay.DeepClone();
            if (pid != str(battle["ai"])) copy["s"] = "0";
            gs["ry"].AsArray().Add(copy);
        }
    }

    static int sectorOf(JsonNode pi)
    {
        int sectorX = num(pi["m"]?["x"]) / SectorSideTiles + 1;
        int sectorY = num(pi["m"]?["y"]) / SectorSideTiles + 1;
        return sectorY * SectorsPerRow + sectorX;
    }

    JsonArray cells(IEnumerable<string> cellIDs)
    {
        basesMoved();
        JsonArray cellsA = new JsonArray();
        foreach (string cellID in cellIDs)
        {
            int id;
            int.TryParse(cellID, out id);
            JsonNode fileCell;
            bigMapCells.TryGetValue(id, out fileCell);
            JsonArray nodes = fileCell?["n"] is JsonArray fileNodes ? fileNodes.DeepClone().AsArray() : new JsonArray();
            foreach (KeyValuePair<string, JsonObject> kv in players)
            {
                JsonNode pi = kv.Value["pi"];
                if (sectorOf(pi) != id) continue;
                string online;
                onlineUntil.TryGetValue(kv.Key, out online);
                nodes.Add(new JsonObject
                {
                    ["_id"] = kv.Key,
                    ["t"] = str(pi["t"]),
                    ["m"] = new JsonObject { ["x"] = str(pi["m"]["x"]), ["y"] = str(pi["m"]["y"]) },
                    ["n"] = str(pi["pn"]),
                    ["l"] = str(pi["l"]),
                    ["sct"] = str(pi["sct"]) ?? "0",
                    ["fct"] = "0",
                    ["dct"] = "0",
                    ["o"] = online ?? "0",
                    ["ua"] = str(pi["ua"]) ?? "0",
                    ["c"] = new JsonObject { ["i"] = "", ["n"] = "", ["fct"] = "0" },
                });
            }
            cellsA.Add(new JsonObject { ["i"] = cellID, ["t"] = str(fileCell?["t"]) ?? ((int)TID.TID_OPEN_SECTOR_01).ToString(), ["n"] = nodes });
        }
        return cellsA;
    }

    // ---- socket ----

    class Socket
    {
        public readonly WebSocket ws;
        readonly SemaphoreSlim sending = new SemaphoreSlim(1, 1);

        public Socket(WebSocket ws) { this.ws = ws; }

        public async Task send(string text)
        {
            await sending.WaitAsync();
            try { await ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None); }
            catch (Exception) { }
            finally { sending.Release(); }
        }

        public async Task<string> receive()
        {
            byte[] buffer = new byte[8192];
            MemoryStream message = new MemoryStream();
            while (true)
            {
                WebSocketReceiveResult result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                    return null;
                }
                message.Write(buffer, 0, result.Count);
                if (result.EndOfMessage) return Encoding.UTF8.GetString(message.ToArray());
            }
        }
    }

    static string socketEvent(string name, JsonNode data)
    {
        return new JsonObject { ["event"] = name, ["data"] = data }.ToJsonString();
    }

    async Task serveSocket(HttpListenerContext context)
    {
        WebSocket ws = (await context.AcceptWebSocketAsync(null)).WebSocket;
        Socket socket = new Socket(ws);
        lock (sync) sockets.Add(socket);
        Console.WriteLine("socket connected");
        try
        {
            string text;
            while ((text = await socket.receive()) != null)
                await onSocketMessage(socket, JsonNode.Parse(text));
        }
        catch (WebSocketException) { }
        finally
        {
            lock (sync) sockets.Remove(socket);
            ws.Dispose();
            Console.WriteLine("socket closed");
        }
    }

    async Task onSocketMessage(Socket socket, JsonNode message)
    {
        string name = str(message["event"]);
        JsonNode data = message["data"];
        Console.WriteLine($"socket {name} {brief(data?.ToJsonString() ?? "")}");
        List<KeyValuePair<Socket, string>> outgoing = new List<KeyValuePair<Socket, string>>();
        CMD cmd;
        lock (sync)
        {
            if (Enum.TryParse(name, out cmd))
            {
                switch (cmd)
                {
                    case CMD.AllMoves:
                        JsonArray movesA = new JsonArray();
                        // the client loads unit and resource moves (GameStateVP400.getBigMapMoveInfoFromJSON), not a base's
                        foreach (JsonNode move in moves.Values)
                            if (num(move["ct"]) > now() && num(move["t"]) != (int)TID.TID_BIG_MAP_MOVABLE_BASE) movesA.Add(move.DeepClone());
                        outgoing.Add(new KeyValuePair<Socket, string>(socket, socketEvent(name, movesA)));
                        break;
                    case CMD.NodeUpdate:
                        nodeUpdate(data);
                        break;
                    case CMD.GetBigMapCellState:
                        List<string> ids = data is JsonArray idsA ? idsA.Select(str).ToList() : new List<string>();
                        outgoing.Add(new KeyValuePair<Socket, string>(socket, socketEvent(name, new JsonObject { ["c"] = cells(ids) })));
                        break;
                    case CMD.DebugCreateMove:
                        if (data?["i"] != null) moves[str(data["i"])] = data.DeepClone();
                        break;
                    case CMD.DebugCancelMove:
                    case CMD.DebugRecallMove:
                        if (data?["i"] != null) moves.Remove(str(data["i"]));
                        break;
                    case CMD.BoostMove:
                        boostMove(str(data));
                        break;
                    case CMD.ChatOpened:
                        JsonArray msgs = new JsonArray();
                        foreach (JsonNode m in chat) msgs.Add(m.DeepClone());
                        outgoing.Add(new KeyValuePair<Socket, string>(socket, socketEvent(CMD.ChatConnection.ToString(), new JsonObject { ["msgs"] = msgs })));
                        break;
                    case CMD.ChatMessage:
                        JsonObject chatMessage = new JsonObject
                        {
                            ["time"] = str(data?["time"]) ?? now().ToString(),
                            ["name"] = str(data?["name"]) ?? "",
                            ["msg"] = str(data?["msg"]) ?? "",
                        };
                        chat.Add(chatMessage);
                        if (chat.Count > ChatHistorySize) chat.RemoveAt(0);
                        string broadcast = socketEvent(name, chatMessage.DeepClone());
                        foreach (Socket s in sockets) outgoing.Add(new KeyValuePair<Socket, string>(s, broadcast));
                        break;
                }
            }
            if (message["ack"] != null)
                outgoing.Add(new KeyValuePair<Socket, string>(socket, new JsonObject { ["ack"] = message["ack"].DeepClone(), ["data"] = new JsonObject() }.ToJsonString()));
        }
        foreach (KeyValuePair<Socket, string> send in outgoing)
            await send.Key.send(send.Value);
    }

    void nodeUpdate(JsonNode data)
    {
        string pid = str(data?["i"]);
        JsonObject gs;
        if (pid == null || !players.TryGetValue(pid, out gs)) return;
        JsonNode pi = gs["pi"];
        if (data["m"] != null) pi["m"] = new JsonObject { ["x"] = str(data["m"]["x"]), ["y"] = str(data["m"]["y"]) };
        JsonNode n = data["n"];
        if (n == null) return;
        if (n["l"] != null) pi["l"] = str(n["l"]);
        if (n["sct"] != null) pi["sct"] = str(n["sct"]);
        if (n["o"] != null) onlineUntil[pid] = str(n["o"]);
    }
}
