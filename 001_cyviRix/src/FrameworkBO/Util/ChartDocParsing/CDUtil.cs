/*
 * Helpers shared by the chart parsers: null-to-empty strings, XPath text lookups with a default,
 * date parsing against a fixed list of exact formats, and translation of coded null-flavor values
 * into readable phrases. The date setters build on GenericDateConvert and treat DateTime.MinValue
 * as its failure signal.
 */
using System;
using System.Globalization;
using System.Xml;
using cyviRix.Framework;
using Neo.Core;

namespace FrameworkBO.Util.ChartDocParsing
{
	public static class CDUtil
	{
		public static string RN(string val)
		{
			if (val == null)
			{
				return "";
			}
			return val;
		}

		/// <summary>
		/// A null or empty string leaves date unchanged. Otherwise date becomes the parsed value,
		/// or null when no format fits. A string that parses to exactly DateTime.MinValue also
		/// counts as a failure.
		/// </summary>
		public static void SetDateIfValid(string dateString, ref DateTime? date)
		{
			if (!string.IsNullOrEmpty(dateString))
			{
				DateTime newDate = GenericDateConvert(dateString);
				if (newDate != DateTime.MinValue)
				{
					date = newDate;
				}
				else
				{
					date = null;
				}
			}
		}

		/// <summary>
		/// Same rules as the nullable overload, with NeoDate.Null marking an unparseable string.
		/// </summary>
		public static void SetDateIfValid(string dateString, ref NeoDate date)
		{
			if (!string.IsNullOrEmpty(dateString))
			{
				DateTime newDate = GenericDateConvert(dateString);
				if (newDate != DateTime.MinValue)
				{
					date = newDate;
				}
				else
				{
					date = NeoDate.Null;
				}
			}
		}

		public static string GetXmlNodeValue(XmlNamespaceManager nm, XmlElement docFragment, string xpath, string defaultValue)
		{
			string rVal = defaultValue;
			XmlNode node = docFragment.SelectSingleNode(xpath, nm);
			// An element that exists but has empty text still returns defaultValue.
			if (node != null && !string.IsNullOrEmpty(node.InnerText))
			{
				rVal = node.InnerText;
			}
			return rVal;
		}

		public static DateTime GenericDateConvert(string dateString)
		{
			// Formats are tried in this order, and each must match the whole string exactly. An
			// eight-digit string falls through to yyyyMMdd, and the form with an offset comes back
			// adjusted to local time.
			string[] formatSet = 
				{ 
					"yyyyMMddHHmmsszzzz", 
					"yyyyMMddHHmmss", 
					"yyyyMMdd",
				};

			DateTime outDate;

			foreach (string fmt in formatSet)
			{
				if (TryDateConversionFormat(dateString, fmt, out outDate))
				{
					return outDate;
				}
			}

			// Failure is reported on the console and signalled to callers by DateTime.MinValue.
			Console.WriteLine(string.Format("Converting {0} to DateTime failed", dateString));
			return DateTime.MinValue;
		}

		/// <summary>
		/// Helper for err handling
		/// </summary>
		private static bool TryDateConversionFormat(string dateString, string format, out DateTime outDate)
		{
			outDate = DateTime.MinValue;
			DateTime dt;
			if (DateTime.TryParseExact(dateString, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
			{
				outDate = dt;
				return true;
			}
			return false;
		}

		public static string ConvertNullFlavor(string nullFlavor)
		{
			if (string.IsNullOrEmpty(nullFlavor))
			{
				return "";
			}

			string shortFormResult = "";

			// ToUpper makes the match ignore case, so 'unk' and 'UNK' both map. Unrecognised codes
			// are returned unchanged.
			switch (nullFlavor.ToUpper())
			{
				case "ASKU":
					shortFormResult = "asked but unknown";
					break;
				case "MSK":
					shortFormResult = "masked";
					break;
				case "NINF":
					shortFormResult = "negative infinity";
					break;
				case "NI":
					shortFormResult = "no information";
					break;
				case "NA":
					shortFormResult = "not applicable";
					break;
				case "NASK":
					shortFormResult = "not asked";
					break;
				case "OTH":
					shortFormResult = "other";
					break;
				case "PINF":
					shortFormResult = "positive infinity";
					break;
				case "QS":
					shortFormResult = "sufficient quantity";
					break;
				case "NAV":
					shortFormResult = "temporarily unavailable";
					break;
				case "TRC":
					shortFormResult = "trace";
					break;
				case "UNC":
					shortFormResult = "un-encoded";
					break;
				case "UNK":
					shortFormResult = "unknown";
					break;
				default:
					shortFormResult = nullFlavor;
					break;
			}

			return shortFormResult;
		}
	}
}
