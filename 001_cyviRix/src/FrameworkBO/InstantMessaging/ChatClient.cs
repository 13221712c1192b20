/*
 * Maintains one user's connection to a chat server over a duplex channel and turns the server's
 * callbacks into .NET events. Init records the user's identity, starts a 30-second timer and
 * connects, and InitChatServer enters the chat room with the user and the connection string.
 * Outgoing calls only go through while the connected flag is set, and a failed call drops the
 * channel through ChatServerCleanup. Each timer tick either re-sends the current status or, if the
 * channel is gone or not open, tries to connect again. Dispose leaves the room and tears
 * everything down.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Timers;
using ApplicationServer.Interfaces;

using Framework.Activation;

using cyviRix.Framework.Util;

using log4net;

namespace FrameworkBO.InstantMessaging
{
    public class ChatClient : IMessageReceiver
    {
        public delegate void UserListChangedDelegate(IPerson user, UserChangeType op);

        public delegate void MessageReceivedDelegate(IPerson sendToUser, IPerson sendFromUser, string message);

        /// <summary>
        /// Static and shared by all instances; Dispose sets it back to null.
        /// </summary>
        public static ChatClient Instance;
        protected ILog logger = Logging.MyLogger;

        /// <summary>
        /// True only after EnterChatRoom has succeeded; ChatServerCleanup and the timer clear it,
        /// and while it is false the outgoing calls silently do nothing.
        /// </summary>
        protected bool connected;

        protected Timer StatusUpdateTimer;

        protected DuplexClientChannel<IChatServer> _chatServer;

        private bool UseRelay;

        /// <summary>
        /// Static, so the count is shared by all instances and outlives Dispose; it grows only when
        /// an exception escapes StatusTimer_Elapsed.
        /// </summary>
        private static int retries;

        public event UserListChangedDelegate UserListChangedEvent;

        public event MessageReceivedDelegate MessageReceived;

        public string dbConnString { get; private set; }

        public IPerson mySelf { get; private set; }

        public void Init(IPerson me, string serverUri, string dbConnString, bool useRelay)
        {
            mySelf = me;
            // The server URI is stored on the person object, and InitChatServer reads it from
            // there when it opens the channel.
            mySelf.address = serverUri;
            this.dbConnString = dbConnString;

            UseRelay = useRelay;

            // Elapsed fires every 30,000 ms (30 s) on a thread-pool thread, so reconnects and
            // status updates run off the caller's thread.
            StatusUpdateTimer = new Timer(30000);
            StatusUpdateTimer.Elapsed += StatusTimer_Elapsed;
            StatusUpdateTimer.Enabled = true;

            // If this first connect fails, the exception is only logged and the next timer tick
            // tries again.
            InitChatServer();
        }

        public void Dispose()
        {
            if (StatusUpdateTimer != null)
            {
                StatusUpdateTimer.Enabled = false;
                StatusUpdateTimer.Elapsed -= StatusTimer_Elapsed;
                StatusUpdateTimer = null;
            }

            if (_chatServer != null)
            {
                try
                {
                    // LeaveChatRoom is attempted only on a live connection; if it throws, the
                    // catch still ends in ChatServerCleanup.
                    if (connected)
                    {
                        _chatServer.Call.LeaveChatRoom(mySelf);
                        _chatServer.Close();
                    }

                    ChatServerCleanup();
                }
                catch (Exception)
                {
                    ChatServerCleanup();
                }
            }

            Instance = null;
        }

        public void InitChatServer()
        {
            try
            {
                // This instance is passed as the callback receiver, so the server's ReceiveMessage
                // and UserListChanged calls arrive in the IMessageReceiver members below.
                _chatServer = new DuplexClientChannel<IChatServer>(this, mySelf.address, UseRelay);

                _chatServer.Call.EnterChatRoom(mySelf, dbConnString);

                // Set only after EnterChatRoom returns, so a failed entry leaves the client
                // disconnected.
                connected = true;
            }
            catch (Exception e)
            {
                ChatServerCleanup();

                Logging.LogException(logger, string.Format("InitChatServer"), e);
            }
        }

        public List<IPerson> GetUserList(IPerson caller)
        {
            try
            {
                // A new empty list is returned when disconnected or when the call fails.
                if (connected)
                {
                    return _chatServer.Call.GetUserList(caller);
                }
            }
            catch (Exception e)
            {
                ChatServerCleanup();

                Logging.LogException(logger, string.Format("GetUserList"), e);
            }

            return new List<IPerson>(0);
        }

        public void SendMessage(IPerson sendToUser, string message)
        {
            // Sends as this client's own user.
            SendMessage(sendToUser, mySelf, message);
        }

        public void SendMessage(IPerson sendToUser, IPerson sendFromUser, string message)
        {
            try
            {
                if (connected)
                {
                    _chatServer.Call.SendMessage(sendToUser, sendFromUser, message);
                }
            }
            catch (Exception e)
            {
                ChatServerCleanup();

                Logging.LogException(logger, string.Format("User {0} -> {1} called SendMessage.", sendFromUser.name, sendToUser.name), e);
            }
        }

        public void UpdateStatus(string newStatus)
        {
            try
            {
                // The status is kept locally even when disconnected, so the next EnterChatRoom or
                // timer tick carries it.
                mySelf.status = newStatus;
                if (connected)
                {
                    _chatServer.Call.UpdateStatus(mySelf);
                }
            }
            catch (Exception e)
            {
                ChatServerCleanup();

                Logging.LogException(logger, string.Format("UpdateStatus"), e);
            }
        }

        protected void StatusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Once six exceptions have escaped this handler (retries above 5), every later
                // tick returns at once.
                if (retries > 5)
                {
                    return;
                }

                // A channel that faulted or closed without passing through ChatServerCleanup is
                // detected here by its state.
                if (_chatServer == null || _chatServer.State != CommunicationState.Opened)
                {
                    connected = false;
                }

                if (connected)
                {
                    // Re-sending the unchanged status works as a heartbeat every 30 s on a live
                    // connection.
                    UpdateStatus(mySelf.status);
                }
                else
                    InitChatServer();
            }
            catch (Exception)
            {
                connected = false;
                retries++;
            }
        }

        private void ChatServerCleanup()
        {
            if (_chatServer != null)
            {
                connected = false;

                // Abort drops the channel without a graceful close, which suits the failure paths
                // that call this; nulling the field lets InitChatServer build a fresh one.
                _chatServer.Abort();
                _chatServer.Dispose();

                _chatServer = null;
            }
        }

        #region IMessageReceiver members
        /// <summary>
        /// Runs on whatever thread delivers the callback; with no subscribers the message is
        /// dropped.
        /// </summary>
        void IMessageReceiver.ReceiveMessage(IPerson sendToUser, IPerson sendFromUser, string message)
        {
            if (MessageReceived != null)
            {
                MessageReceived(sendToUser, sendFromUser, message);
            }
        }

        void IMessageReceiver.UserListChanged(IPerson user, UserChangeType op)
        {
            if (UserListChangedEvent != null)
            {
                UserListChangedEvent(user, op);
            }
        }
        #endregion // IMessageReceiver members
    }
}
