/*
 * Unity component that sends the game's client actions and performs their HTTP requests. Most
 * action methods build a local or a server variant depending on localMode, send it and return it.
 * Stored credentials and the session ID are copied into the shared headers. GET and POST rewrite
 * the fixed address to serverAddress and track each WWW in a pending set. A coroutine then waits
 * for the response, records latency and reports status and text. cancel removes the newest request
 * so its callback is skipped.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace GarnoVik.Game
{
    public class GameClient : MonoBehaviour
    {
        const string FIXED_SERVER_ADDRESS = "203.0.113.10:18001";
        const string TOKEN_KEY = "token";
        const string UID_KEY = "uid";
        const string SESSION_KEY = "session";
        const string LOCAL_UID = "local_player";
        /// <summary>
        /// The latency average covers at most this many of the most recent responses.
        /// </summary>
        const int LATENCY_SAMPLES = 10;

        // put in place of the fixed address the actions name
        public string serverAddress = "127.0.0.1:18001";
        // the Local* actions answer from the device instead of the server
        public bool localMode;
        /// <summary>
        /// Shared header set, replaced in Awake with a fresh dictionary that always holds the JSON
        /// content type.
        /// </summary>
        public Dictionary<string, string> headers;

        string _sessionID;
        /// <summary>
        /// Only the newest request is reported by getProgress and affected by cancel.
        /// </summary>
        WWW _lastRequest;
        HashSet<WWW> _pendingRequests = new HashSet<WWW>();
        List<float> _latenciesMS = new List<float>(LATENCY_SAMPLES);

        public void Awake()
        {
            headers = new Dictionary<string, string>();
            headers["Content-Type"] = "application/json";
            // The stored token and UID are copied only when both are non-empty.
            if (hasCredentials())
            {
                headers[TOKEN_KEY] = PlayerPrefs.GetString(TOKEN_KEY);
                headers[UID_KEY] = PlayerPrefs.GetString(UID_KEY);
            }
            if (hasSessionId())
            {
                headers[SESSION_KEY] = _sessionID;
            }
        }

        public ClientAction singUp(ClientAction.ActionComplete onCmdComplete)
        {
            ClientAction action = localMode ? (ClientAction)new LocalSignUpAction(this, onCmdComplete) : new SignUpAction(this, onCmdComplete);
            action.send();
            return action;
        }

        public ClientAction login(ClientAction.ActionComplete onCmdComplete)
        {
            ClientAction action = localMode ? (ClientAction)new LocalLogin(this, onCmdComplete) : new Login(this, onCmdComplete);
            action.send();
            return action;
        }

        /// <summary>
        /// These two have no local variant, so localMode does not change them here.
        /// </summary>
        public ClientAction checkInternetConnection(ClientAction.ActionComplete onCmdComplete)
        {
            ClientAction action = new CheckInternetConnection(this, onCmdComplete);
            action.send();
            return action;
        }

        public ClientAction getGameVersion(ClientAction.ActionComplete onCmdComplete)
        {
            ClientAction action = new GetGameVersion(this, onCmdComplete);
            action.send();
            return action;
        }

        public ClientAction getServerStatus(ClientAction.ActionComplete onCmdComplete)
        {
            ClientAction action = localMode ? (ClientAction)new LocalGetServerStatus(this, onCmdComplete) : new GetServerStatus(this, onCmdComplete);
            action.send();
            return action;
        }

        public ClientAction sendCmd(CMD cmd, params string[] args)
        {
            // A null literal picks the ActionComplete overload, the more specific of the two, so
            // no CMDCheck is created.
            return sendCmd(cmd, null, args);
        }

        public ClientAction sendCmd(CMD cmd, ClientAction.ActionComplete onCmdComplete, params string[] args)
        {
            ClientAction action = localMode ? (ClientAction)new LocalSendCmd(this, cmd, onCmdComplete, args) : new SendCmd(this, cmd, onCmdComplete, args);
            action.send();
            return action;
        }

        public ClientAction sendCmd(CMD cmd, object objCheck, params string[] args)
        {
            // Wraps objCheck in a CMDCheck whose resHandler becomes the completion callback.
            ClientAction.ActionComplete check = new CMDCheck(cmd, objCheck).resHandler;
            return sendCmd(cmd, check, args);
        }

        // credentials and session

        public bool hasCredentials()
        {
            return !string.IsNullOrEmpty(PlayerPrefs.GetString(TOKEN_KEY, null)) && !string.IsNullOrEmpty(PlayerPrefs.GetString(UID_KEY, null));
        }

        /// <summary>
        /// Saves both values to PlayerPrefs at once and updates the shared headers so they match.
        /// </summary>
        public void setCredentials(string token, string uid)
        {
            PlayerPrefs.SetString(TOKEN_KEY, token);
            PlayerPrefs.SetString(UID_KEY, uid);
            PlayerPrefs.Save();
            headers[TOKEN_KEY] = token;
            headers[UID_KEY] = uid;
        }

        public string getUID()
        {
            return localMode ? LOCAL_UID : PlayerPrefs.GetString(UID_KEY, null);
        }

        public bool hasSessionId()
        {
            return !string.IsNullOrEmpty(_sessionID);
        }

        public void setSessionID(string sessionID)
        {
            _sessionID = sessionID;
            headers[SESSION_KEY] = sessionID;
        }

        // requests

        public void GET(string url, Dictionary<string, string> headers, Action<string, string> onRequestComplete)
        {
            // The headers parameter, not the field, is sent; a null body makes WWW issue a GET.
            request(new WWW(toServerAddress(url), null, headers), onRequestComplete);
        }

        public void POST(string url, Dictionary<string, string> headers, string body, Action<string, string> onRequestComplete)
        {
            request(new WWW(toServerAddress(url), Encoding.UTF8.GetBytes(body), headers), onRequestComplete);
        }

        string toServerAddress(string url)
        {
            // Plain text replacement, so every occurrence of the fixed address in the URL is
            // rewritten.
            return url.Replace(FIXED_SERVER_ADDRESS, serverAddress);
        }

        void request(WWW www, Action<string, string> onRequestComplete)
        {
            _lastRequest = www;
            _pendingRequests.Add(www);
            StartCoroutine(waitForResponse(www, onRequestComplete));
        }

        IEnumerator waitForResponse(WWW www, Action<string, string> onRequestComplete)
        {
            float sentSec = Time.realtimeSinceStartup;
            // Yielding the WWW suspends the coroutine until the download finishes or fails.
            yield return www;

            // If cancel already removed this request, its latency sample and callback are skipped.
            if (!_pendingRequests.Remove(www))
            {
                yield break;
            }
            // Elapsed real time in milliseconds; for example, sent at 10.0 s and done at 10.25 s
            // gives 250.
            addLatency((Time.realtimeSinceStartup - sentSec) * 1000f);

            string status;
            // Without a STATUS header, success reports the OK status, and an error becomes "0 0 "
            // followed by the error text.
            if (!www.responseHeaders.TryGetValue("STATUS", out status))
            {
                //local files answer without a status line
                status = string.IsNullOrEmpty(www.error) ? Common.HttpStatusOK : "0 0 " + www.error;
            }
            onRequestComplete(status, www.text);
        }

        void addLatency(float latencyMS)
        {
            // Drops the oldest sample once the window is full, so only the last ten are kept.
            if (_latenciesMS.Count == LATENCY_SAMPLES)
            {
                _latenciesMS.RemoveAt(0);
            }
            _latenciesMS.Add(latencyMS);
        }

        /// <summary>
        /// Plain mean of the stored samples; for example, 100, 200 and 300 ms give 200. Returns
        /// zero before any response.
        /// </summary>
        public float getLatencyAvgMS()
        {
            if (_latenciesMS.Count == 0)
            {
                return 0f;
            }
            float sum = 0f;
            for (int i = 0; i < _latenciesMS.Count; i++)
            {
                sum += _latenciesMS[i];
            }
            return sum / _latenciesMS.Count;
        }

        public float getProgress()
        {
            return _lastRequest == null ? 1f : _lastRequest.progress;
        }

        public void cancel()
        {
            // Only a request that is still pending is disposed, and removing it makes
            // waitForResponse skip its callback.
            if (_lastRequest != null && _pendingRequests.Remove(_lastRequest))
            {
                _lastRequest.Dispose();
            }
        }
    }
}
