/*
 * Turns a patient input message DTO into XML text and pulls single elements back out of such text
 * by absolute path under the PremiumPortalPatientInputMessageDto root. The readers return null
 * instead of throwing for null or empty text and for malformed XML.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
	public static class IcPatientInputMessageXmlSerialization
	{
		public static string ToXmlString(PremiumPortalPatientInputMessageDto dto)
		{
			if (dto == null)
			{
				return null;
			}

			// Namespaces are left off, which matches the unqualified element paths the readers
			// look up.
			return XElementObjectSerializer.ToXElementWithoutNamespaces(dto).ToString();
		}

		public static string GetEncryptedValue(string messageXMl)
		{
			if (string.IsNullOrEmpty(messageXMl))
			{
				return null;
			}

			try
			{
				var xdoc = XDocument.Parse(messageXMl);
				var encryptedValue = XUtil.GetElementValue(xdoc,
					"/PremiumPortalPatientInputMessageDto/EncryptedValue",
					(string)null);
				return encryptedValue;
			}
			catch (XmlException)
			{
				return null;
			}
		}

		public static string GetVariant(string messageXMl)
		{
			if (string.IsNullOrEmpty(messageXMl))
			{
				return null;
			}

			try
			{
				var xdoc = XDocument.Parse(messageXMl);
				var variant = XUtil.GetElementValue(xdoc,
					"/PremiumPortalPatientInputMessageDto/Variant",
					(string)null);
				return variant;
			}
			catch (XmlException)
			{
				return null;
			}
		}

		public static T ConvertFromMessageXml<T>(string messageXMl)
			where T : class
		{
			if (string.IsNullOrEmpty(messageXMl))
			{
				return default;
			}

			try
			{
				var xdoc = XDocument.Parse(messageXMl);
				var contentElement = XUtil.GetElementValue(xdoc, "/PremiumPortalPatientInputMessageDto/Content", (string)null);
				return contentElement?.DeserializeFromString<T>();
			}
			catch (Exception)
			{
				return default;
			}
		}

		public static T ConvertContent<T>(string content)
			where T : class
		{
			if (content == null)
			{
				return default;
			}

			// Unlike the readers above, this method has no catch, so a deserialization failure
			// reaches the caller; an empty string is also passed on to the deserializer rather
			// than returned as null.
			return content.DeserializeFromString<T>();
		}
	}
}
