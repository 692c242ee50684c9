/*
 * Wraps HTTP and socket game requests behind a static facade. Client finds the game client, socket
 * and status components by scene object name, caches the first two, and forwards each call to
 * them. Each request is a ClientAction subclass: send() starts a GET or POST on GameClient or
 * builds a reply locally, a handler usually passes the status line and body to setResponseWWW, and
 * onCmdComplete marks the action done and raises OnActionComplete. Readers such as getVersion
 * expect a successful reply, because the body is parsed as JSON only on 200 or 302. The Local
 * variants build the same JSON shapes from GUIDs, files or cached data instead of calling a
 * server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using GarnoVik.Replay;
using SimpleJSON;
using System.Net;

namespace GarnoVik.Game
{
    public static class Client
    {
        /// <summary>
        /// Filled by getClientSingleton on first use and reused afterwards.
        /// </summary>
        static GameClient client;
        static GameClientSocket socketClient;

        /// <summary>
        /// Looks the component up by GameObject name once and then returns the cached one. If no
        /// object has that name, Find returns null and the GetComponent call on it throws.
        /// </summary>
        public static GameClient getClientSingleton () {
            if (client == null) {
                client = GameObject.Find("GarnoVikGameClient").GetComponent<GameClient>();
            }
            return client;
        }

        /// <summary>
        /// Unlike getClientSingleton, this returns null when the socket object is absent and tries
        /// the lookup again on the next call. Callers use the result directly, so the object must
        /// exist.
        /// </summary>
        public static GameClientSocket getSocketClientSingleton() {
            if (socketClient == null) {
                GameObject socketObject = GameObject.Find("GarnoVikGameSocketIOClient");
                if (socketObject != null) {
                    socketClient = socketObject.GetComponent<GameClientSocket>();
                }
            }
            return socketClient;
        }

        /// <summary>
        /// Calls Awake on the status, socket and game client components in that order. The status
        /// component is looked up again here rather than cached.
        /// </summary>
        public static void init() {
            GameClientStatus cs = GameObject.Find("GarnoVikGameClientStatus").GetComponent<GameClientStatus>();
            cs.Awake();
            getSocketClientSingleton().Awake();
            getClientSingleton().Awake();
        }

        /// <summary>
        /// The callback is attached to the returned action and runs when the client's sign-up
        /// action completes.
        /// </summary>
        public static ClientAction signUp(ClientAction.ActionComplete onCmdComplete)
        {
            return getClientSingleton().singUp(onCmdComplete);
        }
        public static bool hasCredentials()
        {
            return getClientSingleton().hasCredentials();
        }

        public static ClientAction login(ClientAction.ActionComplete onCmdComplete)
        {
            return getClientSingleton().login(onCmdComplete);
        }
        public static bool hasSessionID()
        {
            return getClientSingleton().hasSessionId();
        }

        public static ClientAction checkInternetConnection(ClientAction.ActionComplete onCmdComplete) {
            return getClientSingleton().checkInternetConnection(onCmdComplete);
        }
        public static ClientAction getGameVersion(ClientAction.ActionComplete onCmdComplete) {
            return getClientSingleton().getGameVersion(onCmdComplete);
        }

        public static ClientAction getServerStatus(ClientAction.ActionComplete onCmdComplete) {
            return getClientSingleton().getServerStatus(onCmdComplete);
        }

        /// <summary>
        /// This overload gives the client no completion callback, so the caller reads the result
        /// from the returned action through isDone and getResponse.
        /// </summary>
        public static ClientAction sendCmd(CMD cmd, params string[] args) {
            return getClientSingleton().sendCmd(cmd, args);
        }

        public static ClientAction sendCmd(CMD cmd, ClientAction.ActionComplete onCmdComplete, params string[] args)
        {
            return getClientSingleton().sendCmd(cmd, onCmdComplete, args);
        }

        /// <summary>
        /// objCheck is passed through unchanged; GameClient.sendCmd decides what it does.
        /// </summary>
        public static ClientAction sendCmd(CMD cmd, object objCheck, params string[] args)
        {
            return getClientSingleton().sendCmd(cmd, objCheck, args);
        }

        //socket client
        public static void emitCmd(CMD cmd, string jsonData) {
            // The socket event name is the enum member's name. The HTTP SendCmd path sends the
            // member's integer value instead.
            getSocketClientSingleton().Emit(cmd.ToString(), jsonData);
        }
        public static void emitCmd(CMD cmd) {
            getSocketClientSingleton().Emit(cmd.ToString());
        }
        public static void emitCmd(CMD cmd, string jsonData, Action<JSONObject> action) {
            Debug.Log("BECAREFULL, callback action doesnt work!");
            getSocketClientSingleton().Emit(cmd.ToString(), jsonData, action);
        }

        public static void turnBigMapMovesNotificationsOn(bool on) {
            getSocketClientSingleton().turnBigMapMovesNotificationsOn(on);
        }

        public static void turnBigMapNodeNotificationsOn(bool on) {
            getSocketClientSingleton().turnBigMapNodeNotificationsOn(on);
        }
        public static void turnServerNotificationsOn(bool on) {
            getSocketClientSingleton().turnServerNotificationsOn(on);
        }

        public static void connectSocketClient() {
            getSocketClientSingleton().connectEvent();
        }

        public static void disconnectSocketClient() {
            getSocketClientSingleton().disconnectSocket();
        }

        /// <summary>
        /// Only sets the status component's state. The socket connection is closed by
        /// disconnectSocketClient, not here.
        /// </summary>
        public static void disconnect() {
            GameClientStatus cs = GameObject.Find("GarnoVikGameClientStatus").GetComponent<GameClientStatus>();
            cs.setState(GameClientStatus.State.disconected);
        }

        public static void setWaitForReloalIfPauseLimitExceed(bool waitF) {
            GameClientStatus cs = GameObject.Find("GarnoVikGameClientStatus").GetComponent<GameClientStatus>();
            cs.setWaitForReloalIfPauseLimitExceed(waitF);
        }

        public static float getLatencyAvg() {
            GameClient gameClient = getClientSingleton();
            return gameClient.getLatencyAvgMS();
        }

        /// <summary>
        /// Adds the handler to the socket component's event. Each registration should be matched by
        /// unRegisterOnSocketStateChanded, because the component keeps the delegate until it is
        /// removed.
        /// </summary>
        public static void registerOnSocketStateChanded(GameClientSocket.SocketConnectStateChanged socketStateChanged) {
            getSocketClientSingleton().OnSocketConnectStateChanged += socketStateChanged;
        }

        public static void unRegisterOnSocketStateChanded(GameClientSocket.SocketConnectStateChanged socketStateChanged) {
            getSocketClientSingleton().OnSocketConnectStateChanged -= socketStateChanged;
        }

        public static GameUpdate getGameUpates() {
            return getSocketClientSingleton().getGameUpdate();
        }


    }

    public class Common
    {
        /// <summary>
        /// Status lines in the shape parseResponseCode expects: the second space-separated token is
        /// the numeric code, 200 or 501 here.
        /// </summary>
        public const string HttpStatusOK = "10.2.1 200 OK";
        public const string HttpStatusNotImplemented = "10.5.2 501 Not Implemented";

        /// <summary>
        /// Parses the text and returns its AsObject view. Every response body stored by
        /// setResponseWWW goes through this.
        /// </summary>
        public static JSONNode str2JsonNode(string res)
        {
            var json = JSONNode.Parse(res).AsObject;
            return json;
        }
        public static string jsonNode2Str(JSONNode res)
        {
            return res.ToString();
        }
    }

    /// <summary>
    /// One request's life: it is built with a client and a callback, started with send(), and
    /// finished when a handler calls onCmdComplete. After that, isDone, getResponse and the status
    /// checks expose the result.
    /// </summary>
    public abstract class ClientAction
    {
        //error if response is null
        protected JSONNode response;
        /// <summary>
        /// Set by onCmdComplete, and set again by the SuccessClientAction constructor. It is read
        /// through isDone.
        /// </summary>
        protected bool done;
        protected GameClient client;
        /// <summary>
        /// Stays 0 until setResponseWWW runs. 0 matches none of the checks below, so success() is
        /// false on a fresh action.
        /// </summary>
        HttpStatusCode resStatus;
        public abstract void send();

        /// <summary>
        /// The callback is subscribed to OnActionComplete. A null callback leaves the event empty,
        /// and onCmdComplete checks for that case.
        /// </summary>
        public ClientAction(GameClient client, ActionComplete onCmdComplete)
        {
            this.client = client;
            this.OnActionComplete += onCmdComplete;
        }

        public event ActionComplete OnActionComplete;

        public JSONNode getResponse()
        {
            return response;
        }

        /// <summary>
        /// Example: "10.2.1 200 OK" with body "{}" gives code 200, returns true and stores an empty
        /// JSON object. On a failing code the body is ignored and response keeps its earlier value,
        /// null on a new action. A successful empty or null body also leaves response unchanged.
        /// </summary>
        public bool setResponseWWW(string resStatusStr,  string responseStr)
        {
            resStatus = (HttpStatusCode)parseResponseCode(resStatusStr);
            bool success = this.success();

            if (success)
            {
                if (!string.IsNullOrEmpty(responseStr))
                {
                    response = Common.str2JsonNode(responseStr);
                }
            }
            return success;
        }
        public bool success()
        {
			// A 302 Found counts as success as well as 200.
			return resStatus == HttpStatusCode.OK || resStatus == HttpStatusCode.Found;
        }
        public bool badGateway() {
            return resStatus == HttpStatusCode.BadGateway;
        }

        public bool notImplemented()
        {
            return resStatus == HttpStatusCode.NotImplemented;
        }

        public bool timeOut()
        {
            return resStatus == HttpStatusCode.RequestTimeout || resStatus == HttpStatusCode.GatewayTimeout;
        }

        public bool notFound()
        {
            return resStatus == HttpStatusCode.NotFound;
        }

        public bool internalServerError()
        {
            return resStatus == HttpStatusCode.InternalServerError;
        }

        public bool serviceUnavailable()
        {
            return resStatus == HttpStatusCode.ServiceUnavailable;
        }

        public bool teapot()
        {
            // Compared as a raw integer instead of a named HttpStatusCode member.
            return (int)resStatus == 418;
        }

        //"10.2.1 200 OK"
        public int parseResponseCode(string statusLine)
        {
            // Returns 0 on any parse failure, after logging an error, so the action then reads as
            // unsuccessful.
            int result = 0;
            // Splits on single spaces, so "10.2.1 200 OK" gives three tokens and the code is token
            // 1. A longer reason phrase only adds more tokens after it.
            string[] comp = statusLine.Split(new[] { ' ' });
            if (comp.Length < 3)
            {
                Debug.LogError("invalid response status: " + statusLine);
            }
            else if (!int.TryParse(comp[1], out result))
            {
                Debug.LogError("invalid response code: " + comp[1]);
            }
            return result;
        }
        /// <summary>
        /// done is set before the event is raised, so subscribers already see isDone() as true.
        /// </summary>
        protected void onCmdComplete()
        {
            done = true;
            if (OnActionComplete != null)
            {
                OnActionComplete(this);
            }
        }

        /// <summary>
        /// Cancels through the shared GameClient rather than through state held by this action.
        /// </summary>
        public void cancel() {
            client.cancel();
        }
        public bool isDone()
        {
            return done;
        }

        /// <summary>
        /// Progress comes from the GameClient, not from this action.
        /// </summary>
        public float getProgress() {
            return client.getProgress();
        }
        public delegate void ActionComplete(ClientAction cl);
    }

    public class SuccessClientAction : ClientAction {

        /// <summary>
        /// Already complete once constructed: status 200, an empty object as response, and done
        /// true. send does nothing, so this can be handed out where an action is expected but no
        /// request is needed.
        /// </summary>
        public SuccessClientAction() : base(null, null) {
            this.setResponseWWW(Common.HttpStatusOK, "{}");
            onCmdComplete();
            done = true;
        }

        public override void send()
        {
            
        }
    }

    public class CheckInternetConnection : ClientAction
    {
        public CheckInternetConnection(GameClient client, ActionComplete onCmdComplete) : base(client, onCmdComplete) { }
        public override void send()
        {
            // The result is read afterwards through success(), timeOut() and the other status
            // checks.
            client.GET("http://google.com", null, onRequestCompleteHandler);
        }

        void onRequestCompleteHandler(string resStatus, string responseStr)
        {
            bool success = setResponseWWW(resStatus,responseStr);
            onCmdComplete();
        }
    }

    public class GetGameVersion : ClientAction
    {
        public GetGameVersion(GameClient client, ActionComplete onCmdComplete) : base(client, onCmdComplete) { }
        public override void send()
        {
            //async call
            client.GET("http://203.0.113.10:18001/api/v1/game/version", null, onRequestCompleteHandler);
        }

        void onRequestCompleteHandler(string resStatus, string responseStr)
        {
            bool success = setResponseWWW(resStatus, responseStr);
            onCmdComplete();
        }

        /// <summary>
        /// Reads the "v" field of the parsed body, which exists only after a successful reply.
        /// </summary>
        public string getVersion()
        {
            return response["v"].Value;
        }
    }

    public class GetServerStatus : ClientAction
    {
        public GetServerStatus(GameClient client, ActionComplete onCmdComplete) : base(client, onCmdComplete) { }
        public override void send()
        {
            //async call
            client.GET("http://203.0.113.10:18001/api/v1/game/status", null, onRequestCompleteHandler);
        }

        void onRequestCompleteHandler(string resStatus, string responseStr)
        {
            bool success = setResponseWWW(resStatus,responseStr);
            onCmdComplete();
        }

        public string getGameVersion()
        {
            return response["v"].Value;
        }

        /// <summary>
        /// The "mct" and "s" fields are read with AsInt. The local variant writes them as strings,
        /// which parse back to integers.
        /// </summary>
        public int getServerMaintenanceCT() {
            return response["mct"].AsInt;
        }
        public int getServerTimeSec()
        {
            return response["s"].AsInt;
        }
    }

    public class LatencyMeasureAction : ClientAction
    {
        double sentReqTS;
        int latency;
        public LatencyMeasureAction(GameClient client, ActionComplete onCmdComplete) : base(client, onCmdComplete) { }
        public override void send()
        {
            // The start time in seconds from GlobalTimePlanner. The handler subtracts it from the
            // time when the reply arrives.
            sentReqTS = GlobalTimePlanner.Instance.nowSec();
            //async call
            client.GET("http://203.0.113.10:18001/servertime", null, onRequestCompleteHandler);
        }

        void onRequestCompleteHandler(string resStatus, string responseStr)
        {
            // Elapsed seconds times 1000, floored. Example: a reply 0.1234 s after send gives 123
            // ms.
            latency = Mathf.FloorToInt(((float)(GlobalTimePlanner.Instance.nowSec() - sentReqTS))*1000.0f);

            onCmdComplete();
        }

        public int getLatencyMS()
        {
            return latency;
        }

    }

    public class SignUpAction : ClientAction
    {
        public SignUpAction(GameClient client, ActionComplete onCmdComplete) : base(client, onCmdComplete) { }

        public override void send()
        {
            //background call
            client.GET("http://203.0.113.10:18001/api/v1/users/signup", null, onRequestCompleteHandler);
        }

        void onRequestCompleteHandler(string resStatus, string responseStr)
        {
            bool success = setResponseWWW(resStatus,responseStr);
            if (success)
            {
                // Stores the reply's "token" and "uid" as the client's credentials, but only on
                // success. On failure the existing credentials are left as they were.
                client.setCredentials((string)response["token"], (string)response["uid"]);
            }
            onCmdComplete();
        }
    }

    public class LocalSignUpAction : ClientAction
    {
        public LocalSignUpAction(GameClient client, ActionComplete onCmdComplete) : base(client, onCmdComplete) { }

        public override void send()
        {
            // Builds the same token/uid JSON shape that a server sign-up returns, using fresh
            // GUIDs. The action completes synchronously inside send.
            JSONNode j = JSONNode.Parse("{}").AsObject;
            j["token"] = Guid.NewGuid().ToString();
            j["uid"] = Guid.NewGuid().ToString();

            setResponseWWW(Common.HttpStatusOK, j.ToString());
            onCmdComplete();
        }


        void onRequestCompleteHandler(string responseStr)
        {
            onCmdComplete();
        }
    }

    public class LocalGetServerStatus : GetServerStatus
    {
        public LocalGetServerStatus(GameClient client, ActionComplete onCmdComplete) : base(client, onCmdComplete) { }

        public override void send()
        {
            JSONNode j = JSONNode.Parse("{}").AsObject;
            // Supplies the "v", "mct" and "s" fields that the inherited GetServerStatus getters
            // read. "mct" is 0, and "s" is the current UTC Unix time in seconds stored as a
            // string.
            j["v"] = GameInfo.gameVersion;
            j["mct"] = "0";
            j["s"] = ((int)DateTimeOffset.UtcNow.ToUnixTimeSeconds()).ToString();

            setResponseWWW(Common.HttpStatusOK, j.ToString());
            onCmdComplete();
        }
    }

    public class LocalLogin : ClientAction
    {
        public LocalLogin(GameClient client, ActionComplete onCmdComplete) : base(client, onCmdComplete) { }

        public override void send()
        {
            JSONNode j = JSONNode.Parse("{}").AsObject;
            // A fresh GUID becomes the session field. The action completes synchronously inside
            // send.
            j["session"] = Guid.NewGuid().ToString();

            setResponseWWW(Common.HttpStatusOK, j.ToString());
            onCmdComplete();
        }


        void onRequestCompleteHandler(string responseStr)
        {
            onCmdComplete();
        }
    }

    public class Login : ClientAction
    {
        public Login(GameClient client, ActionComplete onCmdComplete) : base(client, onCmdComplete) { }

        public override void send()
        {
            //async call
            client.GET("http://203.0.113.10:18001/api/v1/users/login", client.headers, onRequestCompleteHandler);
        }

        void onRequestCompleteHandler(string resStatus, string responseStr)
        {
            bool success = setResponseWWW(resStatus, responseStr);
            // A fixed session id is stored through setSessionID only when the reply succeeds.
            if (success)
            {
                client.setSessionID("2");
            }

            onCmdComplete();
        }
    }

    public class SendCmd : ClientAction
    {
        CMD cmdID;
        string[] args;

        public SendCmd(GameClient client, CMD cmdID, ActionComplete onCmdComplete, params string[] args) : base(client, onCmdComplete) {
            this.cmdID = cmdID;
            this.args = args;
        }

        public override void send()
        {
            string url = "http://203.0.113.10:18001/api/v1/cmd";
            CMD cmd = cmdID;
            // For GetReplay, a cached long replay whose ID equals args[0] is passed straight to
            // the handler with a 200 status, and no request is sent.
            if (cmd == CMD.GetReplay) {
                string replayID = args[0];
                ReplayLog cachedLog = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getReplayCached();
                if (cachedLog != null && cachedLog.getReplayID().Equals(replayID) && cachedLog.isLongReplay()) {
                    onRequestCompleteHandler(Common.HttpStatusOK, cachedLog.getReplayData().ToString());
                    return;
                }
            }
            JSONNode jsonCmd  = JSONNode.Parse("{}").AsObject;
            // The body shape is {"cmd":{"c":"<enum int>","a":"<args joined by commas>"}}. Example:
            // a command with value 5 and args "7","x" sends c "5" and a "7,x".
            jsonCmd.Add("c", ((int)cmd).ToString());
            //concat string with ,
            string argsStr = string.Join(",", args);
            jsonCmd.Add("a", argsStr);

			JSONNode j = JSONNode.Parse("{}").AsObject;
			j.Add ("cmd", jsonCmd); 
            string jsonCmdStr = j.ToString();
            client.POST(url, client.headers, jsonCmdStr, onRequestCompleteHandler);
        }

        /// <summary>
        /// Stores the status and body and then always completes, so the callback also fires on
        /// failures. Callers check success() or the other status checks.
        /// </summary>
        protected void onRequestCompleteHandler(string resStatus, string resStr)
        {
            setResponseWWW(resStatus, resStr);

            onCmdComplete();
        }

        public CMD getCmd() {
            return cmdID;
        }
    }

    /// <summary>
    /// Serves some commands from local files or cached data. Any other command completes
    /// immediately with a 501 status.
    /// </summary>
    public class LocalSendCmd : ClientAction
    {
        CMD cmdID;
        string[] args;
        Stack<string> argsStack;
        /// <summary>
        /// Shared by all instances and created the first time a GetBigMapCellState command is
        /// processed.
        /// </summary>
        static BigMapReadAll bmReadAll;

        public LocalSendCmd(GameClient client, CMD cmdID, ActionComplete onCmdComplete, params string[] args) : base(client, onCmdComplete) {
            this.cmdID = cmdID;
            this.args = args;
        }

        public override void send()
        {
            switch (cmdID) {
                case CMD.GetPlayerGameState:
                    string playerUid = string.Empty; // if not debug = just read from server
                    // In debug testing, args[0] is an NPC name and that NPC's level file is read
                    // synchronously. Otherwise args[0] is a player uid, and the state is fetched
                    // with GET from level/gamestates/<uid>.json.
                    if (GUIDebugMenu.debugTesting)
                    {
                        Debug.Log("args[0] " + args[0]);
                        var npc = NPCModel.FindByName(args[0], 1);
                        var lvlFilePath = npc.LevelFile;
                        string json = File.ReadAllText(lvlFilePath);

                        onRequestCompleteHandlerForGetPlayerGameState(Common.HttpStatusOK, json);
                    }else
                    {
                        playerUid = args[0];

                        var gameStatePath = InputOutputString.getConcatPath("level/gamestates/") + playerUid + ".json";

                        client.GET(gameStatePath, null, onRequestCompleteHandlerForGetPlayerGameState);
                    }
                    break;
                case CMD.GetTutorialGameState:
                    // The tutorial state comes from a fixed file and goes through the same handler
                    // as player states.
                    client.GET(InputOutputString.getConcatPath("level/gamestates/tutorial.json"), null, onRequestCompleteHandlerForGetPlayerGameState);
                    break;
                case CMD.GetReplay:
                    string replayID = args[0];
                    // check if replay is cached
                    ReplayLog cachedLog = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getReplayCached();
                    if (cachedLog != null && cachedLog.getReplayID().Equals(replayID) && cachedLog.isLongReplay())
                    {
                        // replay is cached, just return ok to avoid request it
                        onRequestCompleteHandlerForGetPlayerGameState(Common.HttpStatusOK, cachedLog.getReplayData().ToString());
                        break;
                    }

                    // Not cached, so the replay is fetched from replays/<id>.json.
                    string replayPath = InputOutputString.getConcatPath("replays/" + replayID + ".json");
                    client.GET(replayPath, null, onRequestCompleteHandlerForGetPlayerGameState);
                    break;
                case CMD.GetBigMapCellState:
                    var size = args.Length;
                    // Pushing the args from last to first leaves args[0] on top. Example:
                    // {"3","8"} pushes "8" and then "3", so cell 3 is popped first and the
                    // original order is kept.
                    argsStack = new Stack<string>(size);
                    while (size-- > 0) argsStack.Push(args[size]);
                    // Starts a synchronous chain: each cell handler calls processStackArg again
                    // until the stack is empty.
                    processStackArg();
                    break;
                default:
                    //notImplemented
                    setResponseWWW(Common.HttpStatusNotImplemented, "{}");
                    onCmdComplete();
                    return;
            }
        }

        protected void onRequestCompleteHandlerForGetPlayerGameState(string resStatus, string resStr)
        {
            setResponseWWW(resStatus, resStr);
            onCmdComplete();
        }

        void processStackArg()
        {
            // The lookup key is "bm_cell_id" followed by the id padded to five digits, so 42
            // becomes bm_cell_id00042.
            int cellID = int.Parse(argsStack.Pop());
            if (bmReadAll == null)
            {
                bmReadAll = new BigMapReadAll();
            }
            string cellStr = bmReadAll.cellID["bm_cell_id"+ cellID.ToString("00000")];
            onRequestCompleteHandlerForGetBigMapCellState(Common.HttpStatusOK, cellStr);
        }

        //all in one CMD
        protected void onRequestCompleteHandlerForGetBigMapCellState(string resStatus, string resStr)
        {
            // The first cell creates {"c":[cell]} and stores it through setResponseWWW. Later
            // cells are added in place to the stored "c" array. This relies on response being null
            // when the chain starts.
            JSONNode res = Common.str2JsonNode(resStr);

            if (response == null)
            {
                //void json object
                JSONNode jsonResponse = JSONNode.Parse("{}");

                JSONArray arrResponse = new JSONArray();
                jsonResponse["c"] = arrResponse;

                arrResponse.Add(res);
                setResponseWWW(resStatus, jsonResponse.ToString());
            }
            else {
                //fill array
                JSONArray arrResponse = response["c"].AsArray;
                arrResponse.Add(res);
            }

            // Recursion depth equals the number of cell ids. Completion fires once, after the last
            // cell.
            if (argsStack.Count > 0)
            {
                processStackArg();
            }
            else {
                onCmdComplete();
            }
        }

        public CMD getCmd() {
            return cmdID;
        }

        public string[] getArgs()
        {
            return args;
        }
    }
}
