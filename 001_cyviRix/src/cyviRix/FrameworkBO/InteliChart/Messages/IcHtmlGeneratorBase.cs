/*
 * Turns field changes and error messages into HTML table fragments. A subclass first builds row
 * markup with ValueIsChanged and CreateChangedItemHtml, which also counts each row in the shared
 * IcHtmlGenerationDetails. It then wraps the rows with CreateChangesTableHtml or
 * CreateInsertTableHtml, and any collected errors with CreateErrorTableHtml. Every table fragment
 * opens with one of the header strings and closes with GetHtmlFooter. The image helpers are
 * separate and emit base64 data-URI image markup.
 */
using cyviRix.Prm.BusinessObject;
using System;
using System.Linq;
using System.Text;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    public abstract class IcHtmlGeneratorBase
    {
        /// <summary>
        /// Whitespace is ignored at the ends but not in the middle, and the comparison is
        /// case-sensitive. For example, local " Smith " against incoming "Smith" is unchanged,
        /// while "smith" against "Smith" is changed. Local "X" against incoming null is changed,
        /// because "X".Equals(null) is false.
        /// </summary>
        protected bool ValueIsChanged(string localValue, string incomingValue)
        {
            // If both are empty, return false, not changed
            if (string.IsNullOrWhiteSpace(localValue) && string.IsNullOrWhiteSpace(incomingValue))
            {
                return false;
            }

            // Changed if local is empty, otherwise compare the trimmed values.
            if (string.IsNullOrWhiteSpace(localValue) || !localValue.Trim().Equals(incomingValue?.Trim()))
            {
                return true;
            }

            return false;
        }

		/// <summary>
		/// Returning "" for blank input keeps an empty table out of the output. The header declares
		/// three columns (a blank label column, From and To), matching the three cells that
		/// CreateChangedItemHtml writes per row.
		/// </summary>
		protected string CreateChangesTableHtml(string changesString)
		{
			if (string.IsNullOrWhiteSpace(changesString))
			{
				return "";
			}

			var result = new StringBuilder("");
			result.Append(GetHtmlHeader());
			result.Append(changesString);
			result.Append(GetHtmlFooter());

			return result.ToString();
		}

		/// <summary>
		/// This uses the same footer as the change table, but its header declares two columns,
		/// Record Field and Value.
		/// </summary>
		protected string CreateInsertTableHtml(string changesString)
		{
			if (string.IsNullOrWhiteSpace(changesString))
			{
				return "";
			}

			var result = new StringBuilder("");
			result.Append(GetInsertHtmlHeader());
			result.Append(changesString);
			result.Append(GetHtmlFooter());

			return result.ToString();
		}

		/// <summary>
		/// With no errors, nothing is emitted. Otherwise each message becomes its own one-cell row
		/// under the Errors header.
		/// </summary>
		protected string CreateErrorTableHtml(IcHtmlGenerationDetails htmlGeneratedDetails)
		{
			if (htmlGeneratedDetails.Errors.Count == 0)
			{
				return "";
			}

			var result = new StringBuilder("");
			result.Append(GetHtmlHeaderError());
			foreach (var error in htmlGeneratedDetails.Errors)
			{
				result.Append(CreateErrorItemHtml(error));
			}

			result.Append(GetHtmlFooter());

			return result.ToString();
		}

		/// <summary>
		/// The blank check runs after encoding, so a value of spaces still gets the &amp;nbsp;
		/// cell.
		/// </summary>
		protected string CreateChangedItemHtml(string itemName, string itemLocalValue, string itemIncomingValue, IcHtmlGenerationDetails htmlGeneratedDetails)
		{
			// Encode the strings in case they have <> (for holder races), which messes up html.
			itemName = System.Web.HttpUtility.HtmlEncode(itemName ?? "");
			itemLocalValue = System.Web.HttpUtility.HtmlEncode(itemLocalValue ?? "");
			itemIncomingValue = System.Web.HttpUtility.HtmlEncode(itemIncomingValue ?? "");

			var result = new StringBuilder($"<tr> <td>{itemName}</td>");
			// A blank cell gets &nbsp; so the cell still shows its border when rendered.
			result.Append(string.IsNullOrWhiteSpace(itemLocalValue) ? "<td>&nbsp;</td>" : $"<td>{itemLocalValue}</td>");
			result.Append(string.IsNullOrWhiteSpace(itemIncomingValue) ? "<td>&nbsp;</td>" : $"<td>{itemIncomingValue}</td>");
			result.Append("</tr>");

			// The count goes up once per row built, so GeneratedRowCount matches the number of
			// change rows handed back to callers.
			htmlGeneratedDetails.IncrementGeneratedRowCount();

			return result.ToString();
		}

		/// <summary>
		/// imageData is inserted as-is after "base64,", so it must already be base64 text. Null or
		/// empty data yields "".
		/// </summary>
		protected string CreateImageHtmlOrig(string imageData, string imageType = "image/jpeg")
		{
			var html = new StringBuilder("");
			
			if (!string.IsNullOrEmpty(imageData))
			{
				html.Append("<div style=\"display: inline; margin: 10px\"><img src = \"data:" + imageType + ";base64," + imageData + " \"</img></div>");
			}

			var htmlString = html.ToString();

			return htmlString;
		}

		/// <summary>
		/// The h3 heading is written only when title is not blank. With empty imageData, no markup
		/// is produced at all.
		/// </summary>
		protected string CreateImageHtml(string imageData, string title = null, string imageType = "image/jpeg")
		{
			var html = new StringBuilder("");

			if (!string.IsNullOrEmpty(imageData))
			{
				html.Append("<div style=\"display: inline-block; padding: 15px 10px;\">");
				if (!string.IsNullOrWhiteSpace(title))
				{
					html.Append($"<h3>{title}</h3>");
				}
				html.Append("<img src = \"data:" + imageType + ";base64," + imageData + " \"</img>");
				html.Append("</div>");
			}

			var htmlString = html.ToString();

			return htmlString;
		}

		/// <summary>
		/// Unlike CreateImageHtml, this always writes the heading, falling back to the default
		/// title text.
		/// </summary>
		protected string CreateImageHtmlInlineBLock(string imageData, string title = "Image Title2", string imageType = "image/jpeg")
		{
			var html = new StringBuilder("");

			if (!string.IsNullOrEmpty(imageData))
			{
				html.Append("<div style=\"display: inline; padding: 15px 10px;\">");
				html.Append($"<h3>{title}</h3>");
				html.Append("<img src = \"data:" + imageType + ";base64," + imageData + " \"</img>");
				html.Append("</div></div>");
			}

			var htmlString = html.ToString();

			return htmlString;
		}

		/// <summary>
		/// The message is HTML-encoded, so markup characters in it show as text inside the error
		/// cell.
		/// </summary>
		private string CreateErrorItemHtml(string error)
		{
			error = System.Web.HttpUtility.HtmlEncode(error ?? "");
			var result = $"<tr><td>{error}</td></tr>";
			return result;
		}

		protected string GetHtmlHeader()
        {
			// The widths 20/40/40 set the label, From and To columns.
			return "<table border='3'><tr><th width='20%'>&nbsp;</th><th width='40%'>From</th><th width='40%'>To</th></tr>";
        }

		protected string GetInsertHtmlHeader()
		{
			return "<table border='3'><tr><th width='20%'>Record Field</th><th width='40%'>Value</th></tr>";
		}

		protected string GetHtmlHeaderError()
		{
			return "<table border='3'><tr><th>Errors</th></tr>";
		}

		protected string GetHtmlFooter()
        {
			return "</table>";
        }
	}
}
