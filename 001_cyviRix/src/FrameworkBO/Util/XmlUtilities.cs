using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Util;
using Neo.Framework;
using System.Xml;

namespace FrameworkBO.Util
{
  /// <summary>
  /// Extension helpers for XML text.
  /// </summary>
  public static class XmlUtilities
  {
    /// <summary>
    /// Checks the specified string for valid xml characters.
    /// </summary>
    /// <param name="text">The text.</param>
    public static bool IsValidXmlString(this string text)
    {
      // VerifyXmlChars throws on any character not allowed in XML, and that exception becomes
      // false. A null argument also throws, so null yields false too.
      try
      {
        XmlConvert.VerifyXmlChars(text);
        return true;
      }
      catch
      {
        return false;
      }
    }
  }
}
