using System;
using BestHTTP.SocketIO;

namespace Roshambo.Networking
{
    /// <summary>
    /// Owns the socket.io connection to the game server; ServerManager.socket is its socket.
    /// </summary>
    public class SocketClient
    {
        private SocketManager manager;

        /// <summary>
        /// Closes any previous connection and opens a fresh one.
        /// </summary>
        public void SetUpSocket()
        {
            if (manager != null)
                manager.Close();
            manager = new SocketManager(new Uri(Static.serverUrl + "/socket.io/"));
            ServerManager.socket = manager.Socket;
        }
    }
}
