/*
 * Decides whether batch processes may send emails and text messages by reading product parameter
 * records through ListProductParameterFactory. A database counts as a test database only when the
 * RegistrationCustomerLicense parameter exists with a non-null true value. Outside a test
 * database, sending is always allowed. Inside one, each channel depends on its own parameter,
 * looked up by a fixed key. The customer number is read from the RegistrationCustomerNumber
 * parameter, and "test" is mapped to TestCustomerNumber. Every method builds its own factory on
 * the given context, so nothing is kept between calls.
 */
using System;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using Neo.Core.Util;
using cyviRix.Framework.Context;
using cyviRix.Framework;


namespace cyviRix.FrameworkBO.BatchProcessHandlers
{
	public class BatchProcessPermissions : IBatchProcessPermissions
	{
		/// <summary>
		/// GetCustomerNumber returns this value when the parameter is "test" in any case, and it is
		/// the only number IsTestCustomer accepts.
		/// </summary>
		public const string TestCustomerNumber = "99999";

		public bool IsEmailSendingEnabled(ObjectContext objectContext)
		{
			// A missing license parameter or a null value also makes this false, so unconfigured
			// databases skip the flag check and send freely.
			if (!IsTestDatabase(objectContext))
				return true ;

			//
			// Only allow emails for testing purposes.
			//
			return IsEmailSendingEnabledForTestSystems(objectContext);
		}

		public bool IsTextMessageSendingEnabled(ObjectContext objectContext)
		{
			if (!IsTestDatabase(objectContext))
				return true;

			//
			// Only allow text messages for testing purposes.
			//
			return IsTextMessageSendingEnabledForTestSystems(objectContext);
		}

		public bool IsTestCustomer(ObjectContext objectContext)
		{
			//
			// Get the customer number.
			// 
			string customerNumber = GetCustomerNumber(objectContext);

			// A missing parameter leaves the number as "", and a null StringValue passes through
			// as null, so both end here.
			if (string.IsNullOrEmpty(customerNumber))
				return false;

			// The comparison is case-sensitive, but "TEST" still matches because GetCustomerNumber
			// has already turned it into "99999".
			return customerNumber.Equals(TestCustomerNumber);
		}

		public string GetCustomerNumber(ObjectContext objectContext)
		{
			string customerNumber = "";

			using (new Neo.Core.Util.ObjectContextUnloadType(objectContext, typeof(ListProductParameter))) // Power turn.  Someone might be editing bp settings.
			{
				ListProductParameterFactory productFactory = new ListProductParameterFactory(objectContext);
				ListProductParameter productParameter = productFactory.FindFirst("ParameterName = 'RegistrationCustomerNumber'");

				if (productParameter != null)
					customerNumber = productParameter.StringValue;
			}

			// For example, a StringValue of "Test" becomes "99999", while any other value is
			// returned unchanged.
			if (string.Equals(customerNumber, "test", StringComparison.CurrentCultureIgnoreCase))
				customerNumber = TestCustomerNumber;

			return customerNumber;
		}

		public bool IsTestDatabase(ObjectContext objectContext)
		{
			bool isTestDatabase = false;

			using (new Neo.Core.Util.ObjectContextUnloadType(objectContext, typeof(ListProductParameter))) // Power turn.  Someone might be editing bp settings.
			{
				ListProductParameterFactory productFactory = new ListProductParameterFactory(objectContext);
				ListProductParameter productParameter = productFactory.FindFirst("ParameterName = 'RegistrationCustomerLicense'");

				if (productParameter != null)
				{
					// A null BoolValueNull keeps the default false, so a license parameter with no
					// value is treated as a non-test database.
					if (productParameter.BoolValueNull.HasValue)
						isTestDatabase = productParameter.BoolValue;
				}
			}

			return isTestDatabase;
		}
		/// <summary>
		/// Finds the flag by a fixed key rather than by parameter name, and outside the unload
		/// scope used by the other lookups. A missing record and a null value both mean sending is
		/// off.
		/// </summary>
		public bool IsEmailSendingEnabledForTestSystems(ObjectContext objectContext)
		{
			var factory = new ListProductParameterFactory(objectContext);
			var param = factory.FindObject(Guid.Parse("A1490363-5E84-47BF-90A6-1651FE805A34"));
			if (param == null)
				return false;
			return param.BoolValueNull.HasValue && param.BoolValue;
		}

		/// <summary>
		/// Follows the same rule as the email check, but uses its own key.
		/// </summary>
		private static bool IsTextMessageSendingEnabledForTestSystems(ObjectContext objectContext)
		{
			var factory = new ListProductParameterFactory(objectContext);
			var param = factory.FindObject(Guid.Parse("69CD6FBE-40F2-4502-B992-8955F2D77BAB"));
			if (param == null)
				return false;
			return param.BoolValueNull.HasValue && param.BoolValue;
		}
	}
}
