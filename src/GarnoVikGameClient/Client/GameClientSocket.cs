/*
 * Socket.IO component that reports connection changes through OnSocketConnectStateChanged and
 * routes big-map notifications to a single GameUpdate. connectEvent builds the socket URL from the
 * HTTP client's serverAddress. In local mode it opens no socket and fakes a connect, and the Emit
 * overloads answer moves and cell-state requests on the device.
 */
using UnityEngine;
using System;
using System.Linq;
using SocketIO;

namespace GarnoVik.Game
{
    public class GameClientSocket : SocketIOComponent
    {
        public delegate void SocketConnectStateChanged(bool connected);
        public event SocketConnectStateChanged OnSocketConnectStateChanged;

        GameUpdate _gameUpdate;

        public override void Awake()
        {
            // A repeated Awake keeps the existing GameUpdate and does not register connect and
            // disconnect twice.
            if (_gameUpdate != null)
                return;
            _gameUpdate = new GameUpdate();
            On("connect", onConnect);
            On("disconnect", onDisconnect);
        }

        public void connectEvent()
        {
            if (Client.getClientSingleton().localMode)
            {
                // Local mode reports a connection at once, with a null event.
                onConnect(null);
                return;
            }
            url = "ws://" + Client.getClientSingleton().serverAddress + "/socket.io/";
            Connect();
        }

        public void disconnectSocket()
        {
            turnServerNotificationsOn(false);
            Close();
        }

        /// <summary>
        /// Hides the base Emit. In local mode only AllMoves is answered, with an empty moves list,
        /// and other events are dropped.
        /// </summary>
        public new void Emit(string ev)
        {
            if (!Client.getClientSingleton().localMode)
                base.Emit(ev);
            else if (ev == CMD.AllMoves.ToString())
                _gameUpdate.onAllMoves(new SocketIOEvent(ev, new JSONObject("[]")));
        }

        public void Emit(string ev, string data)
        {
            // In local mode, a cell-state request becomes a GetBigMapCellState command whose
            // arguments are the JSON array's values. The command's response is then fed to
            // GameUpdate as a cell-state event.
            if (Client.getClientSingleton().localMode && ev == CMD.GetBigMapCellState.ToString())
                Client.sendCmd(CMD.GetBigMapCellState, a => _gameUpdate.onBigMapCellState(new SocketIOEvent(ev, new JSONObject(a.getResponse().ToString()))),
                    SimpleJSON.JSONNode.Parse(data).AsArray.Select(c => c.Value).ToArray());
            else
                Emit(ev, new JSONObject(data));
        }

        public void Emit(string ev, string data, Action<JSONObject> action)
        {
            Emit(ev, new JSONObject(data), action);
        }

        public GameUpdate getGameUpdate()
        {
            return _gameUpdate;
        }

        public void turnBigMapMovesNotificationsOn(bool on)
        {
            // Removing the handler before adding it avoids registering it twice when this is
            // turned on repeatedly.
            Off(CMD.AllMoves.ToString(), _gameUpdate.onAllMoves);
            if (on)
                On(CMD.AllMoves.ToString(), _gameUpdate.onAllMoves);
        }

        public void turnBigMapNodeNotificationsOn(bool on)
        {
            Off(CMD.GetBigMapCellState.ToString(), _gameUpdate.onBigMapCellState);
            if (on)
                On(CMD.GetBigMapCellState.ToString(), _gameUpdate.onBigMapCellState);
        }

        public void turnServerNotificationsOn(bool on)
        {
            // Once enabled, a socket disconnect calls Client.disconnect; disconnectSocket turns
            // this off before closing.
            Off("disconnect", onServerDisconnect);
            if (on)
                On("disconnect", onServerDisconnect);
        }

        void onServerDisconnect(SocketIOEvent e)
        {
            Client.disconnect();
        }

        void onConnect(SocketIOEvent e)
        {
            if (OnSocketConnectStateChanged != null)
                OnSocketConnectStateChanged(true);
        }

        void onDisconnect(SocketIOEvent e)
        {
            if (OnSocketConnectStateChanged != null)
                OnSocketConnectStateChanged(false);
        }
    }
}
