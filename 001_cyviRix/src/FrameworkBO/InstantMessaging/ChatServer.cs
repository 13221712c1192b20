/*
 * Keeps one shared static table of chat members: local users, each with a duplex callback channel,
 * and peer chat servers, which are marked by a special status value. Entering the room registers
 * this server's host and port in the database, probes the known peers, then stores the user and
 * broadcasts the change. Leaving and status updates edit the same table and broadcast too. User
 * lists combine local users on the same database id with lists fetched from peers. A message goes
 * to a local callback, or is forwarded to the recipient's server, and an offline notice is sent
 * back at most once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Framework.Activation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using Neo.Database;
using Neo.Framework;
using ApplicationServer.Interfaces;


namespace FrameworkBO.InstantMessaging
{
	/// <summary>
	/// Single instance mode makes one ChatServer object serve every call, and AddressFilterMode.Any
	/// accepts messages whatever their To address, so peers can reach this host under any name.
	/// </summary>
	[ServiceBehavior(InstanceContextMode=InstanceContextMode.Single, AddressFilterMode=AddressFilterMode.Any)]
	public class ChatServer : IChatServer, IMessageReceiver
	{
		/// <summary>
		/// Status value that marks a member as a peer server rather than a user; every branch that
		/// treats peers and users differently compares against it.
		/// </summary>
		protected const string ChatServerStatus = "ChatServerStatus";
		/// <summary>
		/// Status given to a user on leaving, before the removal is broadcast.
		/// </summary>
		protected const string OfflineStatus = "Offline";
		/// <summary>
		/// Keys are user uids for users and InstantMessageServerUid for peers. The lock is held
		/// only for Add, Remove and the snapshot copies; ContainsKey and indexer reads run outside
		/// it.
		/// </summary>
		protected static Dictionary<Guid, PersonWrapper> _chatMembers = new Dictionary<Guid, PersonWrapper>();

		protected readonly ILog logger;

		public ChatServer()
		{
			logger = cyviRix.Framework.Util.Logging.MyLogger;
		}

        /// <summary>
        /// Asks the database for its own server name and rebuilds the context from that name and
        /// the lower-cased database name; every dbId string is built from these two parts. Also
        /// makes sure this endpoint has a row, adds reachable peers to the table and deletes
        /// unreachable ones. Returns the rebuilt connection string.
        /// </summary>
        private string InitChatConnection(string dbConnString)
        {
            DBContext context = new DBContext(dbConnString);
            using ( ObjectContext objectContext = context.GetObjectContext("ChatServer") )
            {
                DbObjectContextCommand dboc = new DbObjectContextCommand( "EXEC dbo.sp_executesql @statement" );
                dboc.AddParameter( "@statement", "SELECT SERVERPROPERTY('ServerName')" );
                string rvo = objectContext.ExecuteScalar( dboc ) as string;
                if (!string.IsNullOrEmpty( rvo ))
                {
                    context = new DBContext( rvo, context.Database.ToLower() );
                }

                // The local endpoint of the current call identifies this server; host and port are
                // matched against the active server rows.
                Uri uri = OperationContext.Current.Channel.LocalAddress.Uri;
                var ips = new ListInstantMessageServerFactory( objectContext );
                // r1s holds every active server row; r2s narrows it to this server's own host and
                // port.
                var r1s = ips.Find( "Inactive = 0" );
                var r2s = r1s.Find( "Server = {0} AND Port = {1}", uri.Host, uri.Port );
                Guid outFlagUid = Guid.Empty;
                // No row yet, so one is created and saved straight away so that its generated uid
                // is available as outFlagUid.
                if (r2s.Count == 0)
                {
                    ListInstantMessageServer im = ips.CreateObject();
                    im.Server = uri.Host;
                    im.Port = uri.Port;
                    objectContext.SaveChanges();
                    outFlagUid = im.InstantMessageServerUid;
                }
                else
                {
                    outFlagUid = r2s[0].InstantMessageServerUid;
                }

                // load peer servers into chat room and ensure currently active (them being a peer might not be up)
                foreach (ListInstantMessageServer im in r1s)
                {
                    Guid key = im.InstantMessageServerUid;
                    // Skips this server's own row; peers already in the table are not probed
                    // again.
                    if (key != outFlagUid)
                    {
                        if (!_chatMembers.ContainsKey( key ))
                        {
                            try
                            {
                                using ( TcpClient tcpClient = new TcpClient() )
                                {
                                    tcpClient.Connect( im.Server, im.Port );
                                    // A failed Connect normally throws and lands in the catch
                                    // below; both paths delete the row and skip the peer.
                                    if (!tcpClient.Connected)
                                    {
                                        // The deletion is stored by the SaveChanges call after the
                                        // loop.
                                        im.Delete();
                                        if (logger.IsDebugEnabled)
                                        {
                                            logger.Debug( string.Format( "ChatServer deleted - {0} - {1}", im.Server, im.Port ) );
                                        }
                                        continue;
                                    }
                                    tcpClient.Close();
                                }
                            }
                            catch (Exception ioe)
                            {
                                Logging.LogException( logger, string.Format( "ChatServer deleted - {0} - {1}", im.Server, im.Port ), ioe );
                                im.Delete();
                                continue;
                            }
                            IPerson peer = new IPerson();
                            peer.userUid = im.InstantMessageServerUid;
                            peer.address = "net.tcp://" + im.Server + ":" + im.Port.ToString();
                            peer.name = im.Server;
                            peer.status = ChatServerStatus;

                            PersonWrapper pw = new PersonWrapper( peer );
                            // Add marks the peer as live; only peers with op Add are contacted in
                            // CallUserListChanged.
                            pw.op = UserChangeType.Add;
                            pw.dbId = context.Server + "::" + context.Database;

                            lock ( _chatMembers )
                            {
                                _chatMembers.Add( key, pw );
                                if (logger.IsDebugEnabled)
                                {
                                    logger.Debug( string.Format( "ChatServer added - {0} - {1} @ {2}", peer.name, peer.userUid, peer.address ) );
                                }
                            }
                        }
                    }
                }
                // Stores any Delete calls made for unreachable peers.
                objectContext.SaveChanges();
                return context.ConnectString;
            }
        }

		/// <summary>
		/// Needs InitChatConnection first, because the dbId of the user is built from the
		/// normalised connection string it returns. Any failure is logged and swallowed, so the
		/// client gets no error.
		/// </summary>
		void IChatServer.EnterChatRoom(IPerson user, string dbConnString )
		{
			try
			{
                dbConnString = InitChatConnection( dbConnString );

                // set user status
                if (!_chatMembers.ContainsKey( user.userUid ))
				{
					PersonWrapper pw = new PersonWrapper( user );
					lock ( _chatMembers )
					{
						_chatMembers.Add( user.userUid, pw );
					}
					_chatMembers[user.userUid].op = UserChangeType.Add;
				}
				else
				{
					// A known user re-entering is reported as Update, not Add; the wrapper keeps
					// its first IPerson, and only status and address are copied.
					_chatMembers[user.userUid].op = UserChangeType.Update;
				}

				// update properties of PersonWrapper
				_chatMembers[user.userUid].callback = OperationContext.Current.GetCallbackChannel<IMessageReceiver>();
				_chatMembers[user.userUid].user.status = user.status;

                DBContext context = new DBContext( dbConnString );
                _chatMembers[user.userUid].dbId = context.Server + "::" + context.Database;
                Uri uri = OperationContext.Current.Channel.LocalAddress.Uri;
                // Replaces the endpoint uri with the host's first base address; this becomes the
                // address peers use to forward messages to this user.
                uri = new Uri( OperationContext.Current.Host.BaseAddresses[0].AbsoluteUri );
                _chatMembers[user.userUid].user.address = "net.tcp://" + uri.Host + ":" + uri.Port.ToString();
				if (logger.IsDebugEnabled)
				{
					logger.Debug(
						string.Format( "EnterChatRoom - {0} - {1} @ {2} db: {3}",
							user.name, user.userUid, _chatMembers[user.userUid].user.address, _chatMembers[user.userUid].dbId ) );
				}
				// includePeers true sends the change to every live peer as well as to local users
				// on the same database.
				BroadcastUpdate( _chatMembers[user.userUid], true );
			}
			catch ( Exception ex )
			{
				Logging.LogException( logger, string.Format( "EnterChatRoom - {0} - {1} ", user.name, user.userUid ), ex );
			}
		}

		/// <summary>
		/// Unknown users are ignored. The entry is removed before the broadcast, so the leaving
		/// user is not notified about itself.
		/// </summary>
		void IChatServer.LeaveChatRoom(IPerson user)
		{
			try
			{
				if (_chatMembers.ContainsKey( user.userUid ))
				{
					if (logger.IsDebugEnabled)
					{
						logger.Debug( string.Format( "LeaveChatRoom - {0} - {1}", user.name, user.userUid ) );
					}
					PersonWrapper pw = _chatMembers[user.userUid];
					lock ( _chatMembers )
					{
						_chatMembers.Remove( user.userUid );
					}
					ICommunicationObject co = (ICommunicationObject) pw.callback;
					// Only an open channel is closed; if Close throws, Abort drops it.
					if (null != co && CommunicationState.Opened == co.State)
					{
						try
						{
							co.Close();
						}
						catch( Exception )
						{
							co.Abort();
						}
					}
					pw.op = UserChangeType.Remove;
					pw.user.status = OfflineStatus;
					BroadcastUpdate( pw, true );
				}
			}
			catch ( Exception ex )
			{
				Logging.LogException( logger, string.Format( "LeaveChatRoom - {0} - {1}", user.name, user.userUid ), ex );
			}
		}

		/// <summary>
		/// Returns an empty list to callers who have not entered the room. Otherwise it returns
		/// local users on the caller's database, plus the users each live peer reports for that
		/// same dbId.
		/// </summary>
		List<IPerson> IChatServer.GetUserList(IPerson caller)
		{
			Stopwatch sw = Stopwatch.StartNew();
			try
			{
				List<IPerson> userlist = new List<IPerson>( _chatMembers.Count );

				if (!_chatMembers.ContainsKey( caller.userUid ))
				{
					return userlist;
				}
				PersonWrapper callerWrapper = _chatMembers[caller.userUid];

				PersonWrapper[] personWrappers = null;
				lock ( _chatMembers )
				{
					// Copying the values under the lock lets the loop make slow remote calls
					// without holding the lock.
					personWrappers = new PersonWrapper[_chatMembers.Count];
					_chatMembers.Values.CopyTo( personWrappers, 0 );
				}
				foreach ( PersonWrapper personWrapper in personWrappers )
				{
					if (personWrapper.user.status == ChatServerStatus)
					{
						// Peers already marked Remove are skipped; they are taken out of the table
						// only by a later BroadcastUpdate with includePeers true.
						if (UserChangeType.Remove != personWrapper.op)
						{
							try
							{
								using (DuplexClientChannel<IChatServer> proxy = new DuplexClientChannel<IChatServer>(
									this, personWrapper.user.address ))
								{
									List<IPerson> lusers = proxy.Call.PeerGetUserList( callerWrapper.dbId );
									userlist.AddRange( lusers );
								}
							}
							catch ( Exception )
							{
								// An unreachable peer is only flagged here; its users are simply
								// missing from this result.
								personWrapper.op = UserChangeType.Remove;
								if (logger.IsDebugEnabled)
								{
									logger.Debug( string.Format( "GetUserList - {0} - {1} - Peer Server is offline: {2}",
										caller.name, caller.userUid, personWrapper.user.address ) );
								}
							}
						}
					}
					else
					{
						// only add those on the same database & server
						if (FilterUser(callerWrapper, personWrapper))
						{
							// FilterUser leaves out the caller itself and users whose dbId
							// differs.
							userlist.Add( personWrapper.user );
						}
					}
				}
				return userlist;
			}
			catch ( Exception ex )
			{
				Logging.LogException( logger, string.Format( "GetUserList - {0} - {1}", caller.name, caller.userUid ), ex );
			}
			finally
			{
				sw.Stop();
				if (logger.IsDebugEnabled)
				{
					logger.Debug( string.Format( "GetUserList - {0} - {1} - time: {2}",
						caller.name, caller.userUid, sw.Elapsed.TotalSeconds.ToString( "######.######" ) ) );
				}
			}
			// Reached only after an exception, so on failure the caller gets an empty list.
			return new List<IPerson>();
		}

		void IChatServer.SendMessage(IPerson sendToUser, IPerson sendFromUser, string message)
		{
			ChatServerSendMessage( sendToUser, sendFromUser, message, true );
		}

		/// <summary>
		/// Unknown users are ignored. The callback and op are always refreshed, but a broadcast
		/// happens only when the status text actually changes.
		/// </summary>
		void IChatServer.UpdateStatus(IPerson user)
		{
			try
			{
				if (_chatMembers.ContainsKey( user.userUid ))
				{
					string oldStatus = _chatMembers[user.userUid].user.status;
					_chatMembers[user.userUid].callback = OperationContext.Current.GetCallbackChannel<IMessageReceiver>();
					_chatMembers[user.userUid].user.status = user.status;
					_chatMembers[user.userUid].op = UserChangeType.Update;

					if (oldStatus != user.status)
					{
						BroadcastUpdate( _chatMembers[user.userUid], true );
					}
				}
			}
			catch ( Exception ex )
			{
				Logging.LogException( logger, string.Format( "UpdateStatus {0} - {1} ", user.name, user.userUid ), ex );
			}
		}

		/// <summary>
		/// Called by a peer. It returns only users, never peers, whose dbId equals dbFilter
		/// exactly.
		/// </summary>
		List<IPerson> IChatServer.PeerGetUserList(string dbFilter)
		{
			Stopwatch sw = Stopwatch.StartNew();
			try
			{
				List<IPerson> userlist = new List<IPerson>( _chatMembers.Count );

				PersonWrapper[] personWrappers = null;
				lock ( _chatMembers )
				{
					personWrappers = new PersonWrapper[_chatMembers.Count];
					_chatMembers.Values.CopyTo( personWrappers, 0 );
				}
				foreach ( PersonWrapper personWrapper in personWrappers )
				{
					if (personWrapper.user.status != ChatServerStatus)
					{
						if (FilterDatabase( dbFilter, personWrapper.dbId ))
						{
						userlist.Add( personWrapper.user );
					}
				}
				}

				return userlist;
			}
			catch ( Exception ex )
			{
				Logging.LogException( logger, string.Format( "PeerGetUserList dbFilter - {0}", dbFilter ), ex );
			}
			finally
			{
				sw.Stop();
				if (logger.IsDebugEnabled)
				{
					logger.Debug( string.Format( "PeerGetUserList - for {0} - time: {1}",
						dbFilter, sw.Elapsed.TotalSeconds.ToString( "######.######" ) ) );
				}
			}
			return new List<IPerson>();
		}

		void IChatServer.PeerSendMessage(IPerson sendToUser, IPerson sendFromUser, string message)
		{
			// A message that starts with the offline prefix is itself an offline notice, so
			// replyOnFailure is false and two servers cannot bounce notices back and forth.
			LocalSendMessage( sendToUser, sendFromUser, message, !message.StartsWith( "User is Offline - " ) );
		}

		/// <summary>
		/// The remote subject is wrapped in a temporary wrapper that is never added to the table.
		/// includePeers false keeps the update from going out to other peers again, which would
		/// loop between servers.
		/// </summary>
		void IChatServer.PeerUpdateStatus(IPerson user, UserChangeType op, string dbFilter)
		{
			PersonWrapper pw = new PersonWrapper( user );
			pw.dbId = dbFilter;
			pw.op = op;
			BroadcastUpdate( pw, false );
		}

		/// <summary>
		/// Before routing, the sender's address is replaced by its registered address, so the
		/// recipient replies through the sender's server. A recipient found in the table is served
		/// locally; anyone else is forwarded to sendToUser.address. Example: A here writes to B on
		/// a server that is down, so forwarding throws and A gets "User is Offline - B" through a
		/// second call with replyOnFailure false, which cannot recurse further.
		/// </summary>
		private void ChatServerSendMessage(IPerson sendToUser, IPerson sendFromUser, string message, bool replyOnFailure )
		{
			Stopwatch sw = Stopwatch.StartNew();
			try
			{
				if (_chatMembers.ContainsKey( sendFromUser.userUid ))
				{
					sendFromUser.address = _chatMembers[sendFromUser.userUid].user.address;
				}
				
				if (_chatMembers.ContainsKey( sendToUser.userUid ))
				{
					LocalSendMessage( sendToUser, sendFromUser, message, replyOnFailure );
				}
				else
				{
					try
					{
						using (DuplexClientChannel<IChatServer> proxy = new DuplexClientChannel<IChatServer>(
							this, sendToUser.address ))
						{
							// The peer runs PeerSendMessage, which delivers locally on its side.
							proxy.Call.PeerSendMessage( sendToUser, sendFromUser, message );
						}
					}
					catch ( Exception exC )
					{
						if (logger.IsDebugEnabled)
						{
							logger.Debug( string.Format( "ChatServerSendMessage Peer ToUser Offline - {0}::{1} -> {2}::{3}",
								sendFromUser.name, sendFromUser.address, sendToUser.name, sendToUser.address ) );
						}
						if (replyOnFailure)
						{
							ChatServerSendMessage( sendFromUser, sendToUser, string.Format( "User is Offline - {0}", sendToUser.name ), false );
						}
						else
						{
							Logging.LogException( logger, string.Format( "ChatServerSendMessage Peer - {0} -> {1}", sendFromUser.name, sendToUser.name ), exC );
						}
					}
				}
			}
			catch ( Exception ex )
			{
				Logging.LogException( logger, string.Format( "ChatServerSendMessage - {0} -> {1}", sendFromUser.name, sendToUser.name ), ex );
			}
			finally
			{
				sw.Stop();
				if (logger.IsDebugEnabled)
				{
					logger.Debug( string.Format( "ChatServerSendMessage - {0} -> {1} - time: {2}",
						sendFromUser.name, sendToUser.name, sw.Elapsed.TotalSeconds.ToString( "######.######" ) ) );
				}
			}
		}

		/// <summary>
		/// The recipient counts as offline when it is not in the table, its callback is not Opened,
		/// or ReceiveMessage throws, in which case the channel is aborted. Only then, and only if
		/// replyOnFailure is set, is a notice sent back to the sender.
		/// </summary>
		private void LocalSendMessage(IPerson sendToUser, IPerson sendFromUser, string message, bool replyOnFailure)
		{
			try
			{
				bool offline = false;
				if (_chatMembers.ContainsKey( sendToUser.userUid ))
				{
					IMessageReceiver callback = _chatMembers[sendToUser.userUid].callback;

					ICommunicationObject co = (ICommunicationObject) callback;
					if (null != co && CommunicationState.Opened == co.State)
					{
						try
						{
							callback.ReceiveMessage( sendToUser, sendFromUser, message );
							if (logger.IsDebugEnabled)
							{
								logger.Debug(
									string.Format( "LocalSendMessage - {0}::{1} -> {2}::{3}",
										sendFromUser.name, sendFromUser.address, sendToUser.name, sendToUser.address ) );
							}
						}
						catch ( Exception exS )
						{
							Logging.LogException( logger, string.Format( "LocalSendMessage - {0} -> {1} state:{2}",
								sendFromUser.name, sendToUser.name, co.State ), exS );
							co.Abort();
							offline = true;
						}
					}
					else
					{
						offline = true;
					}
				}
				else
				{
					offline = true;
				}
				if (offline)
				{
					if (logger.IsDebugEnabled)
					{
						logger.Debug( string.Format( "LocalSendMessage ToUser Offline - {0}::{1} -> {2}::{3}",
							sendFromUser.name, sendFromUser.address, sendToUser.name, sendToUser.address ) );
					}
					if (replyOnFailure)
					{
						ChatServerSendMessage( sendFromUser, sendToUser, string.Format( "User is Offline - {0}", sendToUser.name ), false );
					}
				}
			}
			catch ( Exception ex )
			{
				Logging.LogException( logger, string.Format( "LocalSendMessage - {0} -> {1}", sendFromUser.name, sendToUser.name ), ex );
			}
		}

		/// <summary>
		/// Returns false for the caller itself, so users never see themselves in lists or updates.
		/// </summary>
		private bool FilterUser( PersonWrapper caller, PersonWrapper subject )
		{
			if (caller.user.userUid == subject.user.userUid)
			{
				return false;
			}

			return FilterDatabase( caller.dbId, subject.dbId );
		}

		/// <summary>
		/// Plain string equality is ordinal and case-sensitive: "srv1::crm" matches only
		/// "srv1::crm", not "SRV1::crm".
		/// </summary>
		private bool FilterDatabase( string callerDBId, string subjectDBId )
		{
			// only add those on the same database & server
			if (callerDBId != subjectDBId)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Sends the subject's change to members without blocking, then prunes dead members.
		/// allowDelete false is used for the follow-up broadcast about a pruned member, so pruning
		/// never recurses more than one level.
		/// </summary>
		private void BroadcastUpdate(PersonWrapper subject, bool includePeers, bool allowDelete = true)
		{
			Stopwatch sw = Stopwatch.StartNew();
			try
			{
				// members queued for removal
				List<PersonWrapper> prunelist = new List<PersonWrapper>();

				PersonWrapper[] persons = null;
				lock (_chatMembers)
				{
					persons = new PersonWrapper[_chatMembers.Count];
					_chatMembers.Values.CopyTo( persons, 0 );
				}
				foreach ( PersonWrapper person in persons)
				{
					// is peer server - check for offline
					if (person.user.status == ChatServerStatus)
					{
						// do not include peers
						if (!includePeers)
						{
							continue;
						}
						else if (UserChangeType.Remove == person.op)
						{
							prunelist.Add( person );
						}
					}
					else
					{
						ICommunicationObject co = (ICommunicationObject) person.callback;
						// A user whose channel is Faulted is closed, or aborted if Close throws,
						// then queued for removal and not notified.
						if (null != co && CommunicationState.Faulted == co.State)
						{
							try
							{
								co.Close();
							}
							catch( Exception )
							{
								co.Abort();
							}
							prunelist.Add( person );
							continue;
						}
					}

					// update peer servers and all on same database & server
					if (person.user.status == ChatServerStatus || FilterUser( person, subject ))
					{
						// Each notification runs as a thread pool work item, so this method
						// returns before delivery and the order between recipients is not fixed.
						ThreadPool.QueueUserWorkItem( new WaitCallback( CallUserListChanged ), new object [] { this, person, subject } );
					}
				}

				if (allowDelete)
				{
					// Each pruned member is removed and marked Remove. Only users trigger a
					// follow-up broadcast about their removal; peers are dropped silently.
					foreach ( PersonWrapper person in prunelist )
					{
						lock ( _chatMembers )
						{
							_chatMembers.Remove( person.user.userUid );
						}
						person.op = UserChangeType.Remove;
						if (person.user.status != ChatServerStatus)
						{
							if (logger.IsDebugEnabled)
							{
								logger.Debug( 
									string.Format( "BroadcastUpdate removed {0} - {1}", person.user.name, person.user.userUid ) );
							}
							BroadcastUpdate( person, true, false );
						}
					}
				}
			}
			catch ( Exception ex )
			{
				Logging.LogException( logger,
					string.Format( "BroadcastUpdate for {0} - {1} @ {2}", subject.user.name, subject.user.userUid, subject.user.address ), ex );
			}
			finally
			{
				sw.Stop();
				if (logger.IsDebugEnabled)
				{
					logger.Debug( string.Format( "BroadcastUpdate - {0} {1} @ {2} - time: {3}",
						subject.user.name, subject.user.status, subject.user.address, sw.Elapsed.TotalSeconds.ToString( "######.######" ) ) );
				}
			}
		}
		/// <summary>
		/// Work item that unpacks server, recipient and subject from the object array in that
		/// order. A peer with op Add gets PeerUpdateStatus, and a failed call marks it Remove for
		/// later pruning. A user with an open callback gets UserListChanged, and a failed call
		/// aborts the channel, which a later broadcast then prunes as faulted.
		/// </summary>
		private static void CallUserListChanged(object state)
		{
			// unpack the args
			ChatServer server = null;
			PersonWrapper caller = null;
			PersonWrapper subject = null;
			try
			{
				server = (ChatServer)( (object [])state )[0];
				caller = (PersonWrapper)((object[]) state)[1];
				subject = (PersonWrapper)((object[]) state)[2];
				
				if (caller.user.status == ChatServerStatus)
				{
					if (caller.op == UserChangeType.Add)
					{
						try
						{
							using (DuplexClientChannel<IChatServer> proxy = new DuplexClientChannel<IChatServer>(
								server, caller.user.address ))
							{
								// caller posts update to subject at peer server
								proxy.Call.PeerUpdateStatus( subject.user, subject.op, subject.dbId );
							}
						}
						catch ( Exception )
						{
							caller.op = UserChangeType.Remove;
						}
					}
				}
				else
				{
					IMessageReceiver callback = caller.callback;
					ICommunicationObject co = (ICommunicationObject) callback;
					if (null != co && CommunicationState.Opened == co.State)
					{
						try
						{
							// caller updates on status of subject
							callback.UserListChanged( subject.user, subject.op );
						}
						catch ( Exception )
						{
							co.Abort();
						}
					}
				}
			}
			catch ( Exception ex )
			{
				string message = string.Format( 
					"subject:{0} to:{1} in CallUserListChanged",
					subject == null ? "unknown" : subject.user.name, caller == null ? "unknown" : caller.user.name );
				Logging.LogException( Logging.MyLogger, message, ex );
			}
		}

		/// <summary>
		/// This server passes itself to DuplexClientChannel when calling peers; callbacks that
		/// arrive on those channels are ignored.
		/// </summary>
		void IMessageReceiver.ReceiveMessage( IPerson sendToUser, IPerson sendFromUser, string message )
		{
		}

		void IMessageReceiver.UserListChanged(IPerson user, UserChangeType op)
		{
		}

		/// <summary>
		/// Table entry: user holds the member's IPerson, callback is set only for local users, op
		/// is the change kind sent out in broadcasts, and dbId is the "server::database" string
		/// used for filtering.
		/// </summary>
		protected class PersonWrapper
		{
			public IMessageReceiver callback;
			public IPerson user;
            public ApplicationServer.Interfaces.UserChangeType op;
			public string dbId; 

			public PersonWrapper(IPerson _user)
			{
				user = _user;
			}
		}

	}
}
