/*
 * Declares the serializable exception types used by the replication code. Each type takes a
 * message, and each has a constructor taking SerializationInfo and StreamingContext, which the
 * runtime calls to rebuild the exception when it is deserialized. Most of them derive from
 * ApplicationException; the shutdown and override process start exceptions derive from Exception
 * directly.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Replication;

namespace cyviRix.Framework.Replication
{
	[Serializable]
	public class ReplicationVersionCheckException : System.ApplicationException
	{
		public ReplicationVersionCheckException(string msg) : base(msg) { }
		/// <summary>
		/// Only this type and ReplicationAdminTableFailedException also accept an inner exception,
		/// which keeps the underlying cause attached to the new exception.
		/// </summary>
		public ReplicationVersionCheckException(string msg, System.Exception inner) : base(msg, inner) { }
		/// <summary>
		/// Used by deserialization; it passes the stored data straight to the base class.
		/// </summary>
		public ReplicationVersionCheckException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : base(info, ctxt) { }
	}

	[Serializable]
	public class ReplicationAdminTableFailedException : System.ApplicationException
	{
		public ReplicationAdminTableFailedException(string msg) : base(msg) { }
		public ReplicationAdminTableFailedException(string msg, System.Exception inner) : base(msg, inner) { }
		public ReplicationAdminTableFailedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : base(info, ctxt) { }
	}

	[Serializable]
	public class ReplicationSqlChangeTrackingException : System.ApplicationException
	{
		public ReplicationSqlChangeTrackingException(string msg) : base(msg) { }
		public ReplicationSqlChangeTrackingException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : base(info, ctxt) { }
	}

	[Serializable]
	public class ReplicationConfigurationException : System.ApplicationException
	{
		public ReplicationConfigurationException(string msg) : base(msg) { }
		public ReplicationConfigurationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : base(info, ctxt) { }
	}

	[Serializable]
	public class ReplicationCommitException : System.ApplicationException
	{
		public ReplicationCommitException(string msg) : base(msg) { }
		public ReplicationCommitException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : base(info, ctxt) { }
	}

	[Serializable]
	public class ReplicationMissingDataRowException : System.ApplicationException
	{
		public ReplicationMissingDataRowException(string msg) : base(msg) { }
		public ReplicationMissingDataRowException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : base(info, ctxt) { }
	}

	/// <summary>
	/// Derives from System.Exception, not ApplicationException, so a catch for ApplicationException
	/// lets it pass. The same holds for ReplicationOverrideProcessStartException.
	/// </summary>
	[Serializable]
	public class ReplicationShutdownException : System.Exception
	{
		public ReplicationShutdownException(string msg) : base(msg) { }
		public ReplicationShutdownException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : base(info, ctxt) { }
	}

	[Serializable]
	public class ReplicationOverrideProcessStartException : System.Exception
	{
		public ReplicationOverrideProcessStartException(string msg) : base(msg) { }
		public ReplicationOverrideProcessStartException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : base(info, ctxt) { }
	}
}
