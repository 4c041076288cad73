using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Pst_Backup_Agent
{
    class Client : IDisposable
    {
        //variables
        private Socket _clientSocket;

        private string _serverAddress = string.Empty;
        private int _serverPort = 42000;

        private Utilities logger = new Utilities();

        //function
        internal Client(string serverAddress, Int32 serverPort)
        {
            _serverAddress = serverAddress;
            _serverPort = serverPort;
        }

        internal void Connect()
        {
            // InterNetwork limits the connection to IPv4.
            _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            //Wait 10 seconds on send / receive socket operations
            _clientSocket.ReceiveTimeout = 10000;
            _clientSocket.SendTimeout = 10000;

            _clientSocket.Connect(_serverAddress, _serverPort);
        }

        /// <summary>
        /// This function handles the connection to the server when sendign the message.  If the socket
        /// is closed when the agent tries to send the socket will reconnect to the server and resend
        /// the message.
        /// </summary>
        internal void SendMessage(string message)
        {
            //Messages are seperated by the EndOfMessage string

            byte[] endOfMessage = Encoding.UTF8.GetBytes("?EndOfMessage?");
            // Connected reflects the last socket operation, so a dropped link may only show up as
            // an exception from Send.
            if (_clientSocket.Connected)
            {
                byte[] buffer = Encoding.UTF8.GetBytes(message);
                try
                {
                    //Send the message to the server.
                    _clientSocket.Send(buffer);
                    // The end marker is sent after the body so the server can split the stream
                    // into messages. A message that contains the marker text would be split early.
                    _clientSocket.Send(endOfMessage);
                }
                catch (SocketException sex)
                {
                    // Only an aborted connection gets one reconnect and resend. Any other socket
                    // error is rethrown, and a failure during the resend propagates to the caller.
                    if (sex.SocketErrorCode == SocketError.ConnectionAborted)
                    {
                        //Connection has closed try to reconnect and send.

                        //Close the socket and then call connect again
                        _clientSocket.Close();
                        _clientSocket = null;
                        // This builds a fresh socket with the same ten-second timeouts and target.
                        Connect();
                        _clientSocket.Send(buffer);
                        _clientSocket.Send(endOfMessage);
                        return;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            else
            {
                //Socket is not connected so fail.
                throw new SocketException((int)SocketError.NotConnected);
            }
        }

        /// <summary>
        /// Closes and cleans up the client socker
        /// </summary>
        internal void Disconnect()
        {
            // Connect must have run first. The field is left null, so calling this a second time
            // without reconnecting throws.
            _clientSocket.Close();
            _clientSocket = null;
        }

        void IDisposable.Dispose()
        {
            // After Disconnect, or without Connect, there is no socket left to close.
            if (_clientSocket != null)
            {
                Disconnect();
            }
        }
    }
}
