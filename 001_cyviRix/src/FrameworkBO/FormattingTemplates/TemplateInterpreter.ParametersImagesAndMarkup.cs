/*
 * Gathers the option holders the template interpreter reads (UI, template and document-save
 * parameters) with helpers that turn field data into XML field elements, images and RTF picture
 * strings inside a TX Text Control document. Signature and scan data arrive as Base64 or as
 * comma-separated byte values. They are rendered to bitmaps, sized by the instance field
 * sizingFactor, and inserted as characters at the current selection. Each renderer first sets
 * sizingFactor to its own default and only then calls IsolateSizingParameters, which may overwrite
 * it from the field name, so a value never carries over from an earlier field. TIF attachments are
 * split into single pages with lazily created raster codecs, written to storage, inserted by file
 * reference and deleted again, while logo conversion temporarily changes the shared overrideScale
 * string that the other RTF helper also reads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using cyviRix.Framework.Util;
using System.Xml;
using TXTextControl;
using Marshal = System.Runtime.InteropServices.Marshal;
using Font = TXTextControl.Font;
using cyviRix.Prm.BusinessObject;
using System.Drawing;
using image = System.Drawing.Image;
using Microsoft.Ink;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Linq;
using System.Drawing.Text;
using System.IO;
using System.Web;
using FrameworkBO.Util.DataFormatters;
using cyviRix.ApplicationServer.Images;
using Leadtools.Codecs;
using cyviRix.Framework.Xml;
using cyviRix.Framework.Context;
using Neo.Core;

namespace FrameworkBO.FormattingTemplates
{
	//================================================================
	public partial class TemplateInterpreter
	{
		/// <summary>
		/// The attribute text Layout="QRCode" exactly as it appears in template markup, quotes
		/// included; being public static and not readonly, any change to it affects every instance.
		/// </summary>
		public static string LayoutTypeQRCode = @"Layout=""QRCode""";
		
		//===============================================================
		private static readonly List<string> interactiveFieldList = new List<string>() { "[{[Signature]}]", "[{[EnterDateSigned]}]", "[{[DateSigned]}]" };

		//-----------------------------------------------------------
		/// <summary>
		/// All of the ui parameters, for dynamic generation, must be isolated in this structure.  It's easier to remove 
		/// and resolve when that becomes possible.
		/// </summary>
		public class UIParameters
		{
			public PRMServerContext ServerContext;
			/// <summary>
			/// Determines whether our exception catch-all will throw throw to-the-end-of-the-page (old) or
			/// simple continue.
			/// </summary>
			public bool UseContextObjects;

			/// <summary>
			/// When positive, CombineImageAndInk shrinks ink strokes by 96 divided by this value,
			/// so 192 gives a factor of 0.5; zero or a negative value leaves the strokes unscaled.
			/// </summary>
			public float xDPI;
			public float yDPI;
			/// <summary>
			/// FormatPassthru substitutes this for the literal "UserDefaultGuid"; while it is
			/// Guid.Empty the literal is left in the output.
			/// </summary>
			public Guid MedicationFilterUid;
			/// <summary>
			/// FormatCurrentUser writes this into the field element; Guid.Empty makes that method
			/// return an empty string instead of an element.
			/// </summary>
			public Guid UserUid;


		}




		private static Neo.Core.NeoTracing trace = new Neo.Core.NeoTracing("FormattingTemplates");


		//===========================================================================================
		[Serializable]
		public class TemplateParameters
		{
			public bool includeStrickenAttachments;
			public bool includePrivateVisits;
			public bool attachmentContentOutputToFile;
			public bool attachmentContentEmbed;

			/// <summary>
			/// Copies the note-print options; private visits are always excluded and embedding
			/// follows the parameters' own embedAttachments flag.
			/// </summary>
			public TemplateParameters(cyviRix.Prm.BusinessObject.ListCustomNotePrint.CustomNoteParameters cnp)
			{
				includeStrickenAttachments = cnp.includeStrickenAttachments;
				includePrivateVisits = false;
				attachmentContentOutputToFile = cnp.outputToFile;
				attachmentContentEmbed = cnp.embedAttachments;
			}
			/// <summary>
			/// Same as the other constructor except that embedding comes from the argument, so
			/// callers can choose it regardless of cnp.embedAttachments.
			/// </summary>
			public TemplateParameters(cyviRix.Prm.BusinessObject.ListCustomNotePrint.CustomNoteParameters cnp, Boolean includeImagesInAttachmentSection)
			{
				includeStrickenAttachments = cnp.includeStrickenAttachments;
				includePrivateVisits = false;
				attachmentContentOutputToFile = cnp.outputToFile;
				attachmentContentEmbed = includeImagesInAttachmentSection;
			}
			public bool IncludeStrickenAttachments
			{
				get { return includeStrickenAttachments; }
			}
			public bool IncludePrivateVisits
			{
				get { return includePrivateVisits; }
			}
			public bool AttachmentContentOutputToFile
			{
				get { return attachmentContentOutputToFile; }
			}
			public bool AttachmentContentEmbed
			{
				get { return attachmentContentEmbed; }
			}
		}
		//============================================================================
		public class DocumentSaveSettings
		{
			public string Title { get; set; }
			public string Author { get; set; }
			public string Subject { get; set; }
			public string[] Keywords { get; set; }
			public System.Nullable<System.DateTime> CreationDateTime { get; set; }
		}
		//============================================================================
		private string FormatPassthru(string name, string text)
		{
			// This one field name ignores its text and emits the current user's id instead.
			if (name.Equals("VisitConfidentialNote"))
				return FormatCurrentUser(name, text);

			// Every quote-comma pair becomes quote-space, so "a","b" turns into "a" "b" before the
			// value is cut out.
			if (text.Contains(@""","))
				text = text.Replace(@""",", @""" ");

			string valueGuid = "";
			// dot is the index just after the first period, or 0 when there is none, in which case
			// valueGuid stays empty and the element has no content.
			int dot = text.IndexOf(".") + 1;
			if (dot > 0)
				valueGuid = text.Substring(dot + 1);

			if (valueGuid.Contains("UserDefaultGuid") &&
			    uiParameters.MedicationFilterUid != Guid.Empty)
				valueGuid = valueGuid.Replace("UserDefaultGuid", uiParameters.MedicationFilterUid.ToString());

			return @"<Field Name=""" + name + @""" >" + valueGuid + "</Field>";
		}

		//============================================================================
		private string FormatCurrentUser(string name, string text)
		{
			// With no user, the field contributes nothing at all rather than an empty element.
			if (uiParameters.UserUid == Guid.Empty)
				return string.Empty;

			return string.Format(@"<Field Name=""{0}"">{1}</Field>", name, uiParameters.UserUid);
		}

		//============================================================================
		private string ReplaceMarkup(string input)
		{
			// These markers arrive already escaped, so they are matched in their "&lt;...&gt;"
			// form.
			string reString = input.Replace("&lt;newline/&gt;", "\n");

			reString = reString.Replace("&lt;tab/&gt;", "\t");

			// Only the pre markers are dropped; the text between them is kept, with its newlines
			// and tabs already restored above.
			reString = reString.Replace("&lt;pre&gt;", "");
			reString = reString.Replace("&lt;/pre&gt;", "");
			return reString;
		}
		//===========================================================================
		private string MakeValidXml(string input)
		{
			var XmlisedString = new StringBuilder(input);
			// The ampersand has to be escaped first; doing it later would turn the entities
			// produced by the other replacements into "&amp;lt;" and the like.
			XmlisedString.Replace("&", "&amp;")
				.Replace("\"", "&quot;")
				.Replace("<", "&lt;")
				.Replace(">", "&gt;")
				.Replace("'", "&apos;");

			//Verify the escaped text is valid xml, otherwise remove all bad characters
			if (!FrameworkBO.Util.XmlUtilities.IsValidXmlString(XmlisedString.ToString()))
			{
				// Escaping cannot fix characters that XML forbids outright, such as most control
				// characters, so when validation fails those are stripped from the already escaped
				// text.
				return cyviRix.Framework.Xml.XmlUtil.RemoveInvalidXmlChars(XmlisedString.ToString());
			}

			return XmlisedString.ToString();

		}

		//-------------------------------------------------------------------------
		//	Remove all empty pages.
		private static void RemoveEmptyPages(ITextControl textcontrol)
		{
			// Walks the pages once, deleting each page that has neither non-whitespace text nor an
			// image; an absent page collection means there is nothing to do.
			var pages = textcontrol.GetPages();

			if (pages == null)
				return;

			var pageenum = pages.GetEnumerator();
			pageenum.MoveNext();

			// The loop bound comes from a second GetPages call and is lowered after each deletion,
			// while the enumerator keeps walking the collection read before any deletion.
			int countpages = textcontrol.GetPages().Count;

			for (int i = 0; i < countpages; i++)
			{
				TXTextControl.Page current = (Page)pageenum.Current;

				current.Select();
				string selecttext = textcontrol.Selection?.Text;

				// The selection begins at Start - 1, treating Start as 1-based; a zero-length page
				// is given a one-character selection so Select gets a positive length.
				textcontrol.Select(current.Start - 1, (current.Length == 0 ? 1 : current.Length));
				// A page is kept when its length is exactly 1 or its selected text is more than
				// whitespace; the enumerator then moves on, and running out of pages ends the
				// loop.
				if (current.Length == 1 || !string.IsNullOrEmpty(selecttext?.Trim()))
				{
					if (!pageenum.MoveNext())
						break;

					continue;
				}

				bool movenext = false;
				int ImagesStart = -1;
				foreach (TXTextControl.Image item in textcontrol.Images)
				{
					// Setting the input position to each image's text position is how its page is
					// found, compared against the 1-based i + 1; this moves the caret as a side
					// effect.
					textcontrol.InputPosition = new InputPosition(item.TextPosition);
					if (textcontrol.InputPosition.Page == i + 1)
					{
						//Page has an image
						movenext = true;
						break;
					}
					// Records the text position of the first image listed, provided it is not on
					// the current page, for the last-page case below.
					if (ImagesStart == -1)
						ImagesStart = item.TextPosition;
				}

				if (!movenext)
				{
					//Last Page has an image
					if (current.Number == countpages && ImagesStart != -1)
					{
						// On the last page, with an image elsewhere, everything from that first
						// image's position to the end of the text is deleted instead of just the
						// page range.
						textcontrol.Select(ImagesStart, textcontrol.Text.Length - ImagesStart);
					}
					else
					{
						textcontrol.Select(current.Start - 1, current.Length);
					}
					textcontrol.Selection.Text = string.Empty;
					--countpages;
					if (i < countpages)
						continue;
					break;
				}
				else
				{
					if (!pageenum.MoveNext())
						break;

					continue;
				}
			}
		}
		/// <summary>
		/// Stretches the whole source to exactly width by height, so the aspect ratio is not
		/// preserved; the caller owns and must dispose the returned bitmap.
		/// </summary>
		public static Bitmap ScaleBitmap(Bitmap bitmap, int width, int height)
		{
			var destRect = new Rectangle(0, 0, width, height);
			var destImage = new Bitmap(width, height);

			// Copies the source DPI so the scaled bitmap keeps the same resolution metadata as the
			// original.
			destImage.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);

			using (var graphics = Graphics.FromImage(destImage))
			{
				graphics.CompositingMode = CompositingMode.SourceCopy;
				graphics.CompositingQuality = CompositingQuality.HighQuality;
				graphics.InterpolationMode = InterpolationMode.Default;
				graphics.SmoothingMode = SmoothingMode.HighQuality;
				graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

				using (var wrapMode = new ImageAttributes())
				{
					// TileFlipXY makes interpolation read mirrored pixels beyond the edges instead
					// of transparent ones, which stops a faint border appearing along the edges of
					// the scaled image.
					wrapMode.SetWrapMode(WrapMode.TileFlipXY);
					graphics.DrawImage(bitmap, destRect, 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, wrapMode);
				}
			}

			return destImage;
		}


		//---------------------------------------------------------------------------
		public static void ClearInteractiveFields(ITextControl textControl)
		{
			// Find interactive fields.
			List<TextField> interactiveFields = (from s in textControl.TextFields.OfType<TextField>() where interactiveFieldList.Contains(s.Text) select s).ToList();


			// Clear the interactive fields.

			interactiveFields.ForEach(textField => textField.Text = string.Empty);
		}

		//--
		private void TextToImageIntoField(string input,
			string inputFormat, string description, ITextControl textControl, TextField field)
		{
			//Intercept "NULL" currentInk and currentImage for pre 'sign last note but vitals not sync-ed' visits
			if (inputFormat == null || inputFormat == "ink")
			{
				// Ink defaults to 75 percent; it is set before IsolateSizingParameters so a
				// SizingFactor in the field name can override it and a factor from an earlier
				// field cannot leak in.
				sizingFactor = 0.75F;
				IsolateSizingParameters(field.Name); //if contains "<Format " find the SizingFactor

				TXTextControl.Image inkImage = null;
				try {
                    using (Ink inkGraphic = new Ink())
                    {
                        // In this method ink arrives Base64-encoded, unlike ByteArrayToClipboard,
                        // which reads ink as comma-separated byte values.
                        inkGraphic.Load(Convert.FromBase64String(input));

                        using (Bitmap bitmap = new Bitmap(DisplaySignatureInkWidth, DisplaySignatureInkHeight))
                        {
                            using (Graphics graphics = Graphics.FromImage(bitmap))
                            {
                                Renderer renderer;
                                try
                                {
                                    renderer = new Renderer();
                                    // The white background and the description text are drawn
                                    // first so the ink strokes rendered below lie on top of them.
                                    graphics.Clear(Color.White);

                                    if (!string.IsNullOrEmpty(description))
                                    {
                                        graphics.SmoothingMode = SmoothingMode.AntiAlias;
                                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                                        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                                        // avoid truncation as sown in this link, https://stackoverflow.com/questions/1485745/flip-coordinates-when-drawing-to-flipped-bitmap-c-sharp
                                        var drawingRectangle = new RectangleF(1, 1, bitmap.Width - 1, bitmap.Height - 1);
                                        graphics.DrawString(description, new System.Drawing.Font("Microsoft Sans Serif", 12), Brushes.Black, drawingRectangle);
                                    }

                                    renderer.Scale(1, 1);
                                    renderer.Draw(graphics, inkGraphic.Strokes);
                                }
                                finally
                                {
                                    renderer = null;
                                }
                            }

                            inkImage = new TXTextControl.Image(bitmap);
                        }

                    }
					// With the default 0.75 this gives 75 percent horizontally and (int)(0.75 *
					// 100 * 0.666) = 49 percent vertically, flattening the fixed-size signature
					// bitmap.
					inkImage.HorizontalScaling = (int)(sizingFactor * 100);
					inkImage.VerticalScaling = (int)(sizingFactor * 100f * 0.666f);
					// The image lands inline wherever the current selection starts; the field
					// argument only supplies the name used for sizing.
					textControl.Images.Add(inkImage, TXTextControl.HorizontalAlignment.Left, textControl.Selection.Start,
						ImageInsertionMode.AsCharacter);
				}
				catch (TypeLoadException e)
				{
					// Only type-load and COM failures are logged and swallowed, leaving nothing
					// inserted; any other exception, such as bad Base64, reaches the caller.
					cyviRix.Framework.Util.Logging.LogMessage(cyviRix.Framework.Util.Logging.MyAppLogger,
						"TemplateInterpreter:  Intercepted Microsoft load error: " + e.Message);
				}
				catch (System.Runtime.InteropServices.COMException e)
				{
					cyviRix.Framework.Util.Logging.LogMessage(cyviRix.Framework.Util.Logging.MyAppLogger,
						"TemplateInterpreter:  Cannot process Ink:  " + e.Message);
				}
			}
			else if (inputFormat == "image")
			{
				// Scanned images default to full size; here sizingFactor scales the pixel
				// dimensions directly rather than the display percentages.
				sizingFactor = 1.0f;
				IsolateSizingParameters(field.Name); //if contains "<Format " find the SizingFactor

				Bitmap scaledBitmap = null;
				TXTextControl.Image scannedImage;
				try {
                    // The image bytes arrive as comma-separated decimal values, decoded by
                    // IntsStringToByteArray.
                    using (MemoryStream ms = new MemoryStream(IntsStringToByteArray(input)))
                    {
                        using (Bitmap sourcebitmap = new Bitmap(ms))
                        {
                            // A 400 by 300 scan with SizingFactor="50" becomes 200 by 150 pixels;
                            // the casts truncate any fraction.
                            int width = (int)(sourcebitmap.Width * sizingFactor);
                            int height = (int)(sourcebitmap.Height * sizingFactor);
                            scaledBitmap = ScaleBitmap(sourcebitmap, width, height);
                        }
                    }
                    scannedImage = new TXTextControl.Image(scaledBitmap);
                }
				finally {
                    scaledBitmap?.Dispose();
				}
				// No HorizontalScaling or VerticalScaling is set on this path, as the sizing was
				// already applied to the pixels.
				textControl.Images.Add(scannedImage, TXTextControl.HorizontalAlignment.Left, textControl.Selection.Start,
					ImageInsertionMode.AsCharacter);
			}
			else if (inputFormat == "bitmap")  // Base64 encoded bitmap from iOS
			{
				// The Base64 bitmap is resized to the fixed signature size whatever its source
				// dimensions, then shown at sizingFactor through the scaling percentages, as for
				// ink.
				sizingFactor = 0.75F;
				IsolateSizingParameters(field.Name); //if contains "<Format " find the SizingFactor

				Bitmap scaledBitmap = null;
				TXTextControl.Image signatureImage;
				try {
                    using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(input)))
                    {
                        using (Bitmap sourcebitmap = new Bitmap(ms))
                        {
                            scaledBitmap = ScaleBitmap(sourcebitmap, DisplaySignatureInkWidth, DisplaySignatureInkHeight);
                        }
                    }
                    signatureImage = new TXTextControl.Image(scaledBitmap);
                }
				finally {
                    scaledBitmap?.Dispose();
				}
				// Same percentages as the ink path: 75 and 49 with the default factor.
				signatureImage.HorizontalScaling = (int)(sizingFactor * 100);
				signatureImage.VerticalScaling = (int)(sizingFactor * 100f * 0.666f);
				textControl.Images.Add(signatureImage, TXTextControl.HorizontalAlignment.Left, textControl.Selection.Start,
					ImageInsertionMode.AsCharacter);
			}
		}

		//---------------------------------------------------------------------------------------------------
		private void IsolateSizingParameters(string nameString)
		{
			// The name is searched only when it contains formatString; otherwise sizingFactor
			// keeps whatever the caller set.
			if (nameString.Contains(formatString))
			{
				// The attribute must be preceded by a space, and a match at index 0 is ignored.
				int widthLocation = nameString.IndexOf(" SizingFactor=\"");
				if (widthLocation > 0)
				{
					// Skips the 15 characters of the space, SizingFactor, equals sign and opening
					// quote, so widthLocation points at the first digit.
					widthLocation += 15;
					int quoteLocation = nameString.IndexOf("\"", widthLocation);
					if (quoteLocation > 0)
					{
						// The value is an integer percentage: SizingFactor="50" gives 0.5;
						// int.Parse throws on text such as "50.5" or an empty value.
						sizingFactor = int.Parse(nameString.Substring(widthLocation, quoteLocation - widthLocation)) / 100.0F;
					}
				}
			}
			
		}

		/// <summary>
		/// Returns false only when ink fails to load or copy; errors on the image path propagate,
		/// and an unrecognised format returns true without touching the clipboard.
		/// </summary>
		private bool ByteArrayToClipboard(string input, InkClipboardFormats format, string inputFormat)
		{
			//Intercept "NULL" currentInk and currentImage for pre 'sign last note but vitals not sync-ed' visits
			if (inputFormat == null || inputFormat == "ink")
			{
				try
				{
					using (Ink inkGraphic = new Ink())
					{
						inkGraphic.Load(IntsStringToByteArray(input));
						// Passing null strokes copies all of the loaded ink in the requested
						// clipboard format.
						inkGraphic.ClipboardCopy(null, format, InkClipboardModes.Default);
					}
				}
				catch (TypeLoadException e)
				{
					cyviRix.Framework.Util.Logging.LogMessage(cyviRix.Framework.Util.Logging.MyAppLogger,
						"TemplateInterpreter:  Intercepted Microsoft load error: " + e.Message);
					return false;
				}
				catch (System.Runtime.InteropServices.COMException e)
				{
					cyviRix.Framework.Util.Logging.LogMessage(cyviRix.Framework.Util.Logging.MyAppLogger,
						"TemplateInterpreter:  Cannot load Ink:  " + e.Message);
					return false;
				}
				catch (Exception e)
				{
					cyviRix.Framework.Util.Logging.LogMessage(cyviRix.Framework.Util.Logging.MyAppLogger,
						"TemplateInterpreter:  General Exception in Ink:  " + e.Message);
					return false;
				}
			}
			else if (inputFormat == "image")
			{
				// The clipboard is emptied first, so earlier contents in other formats do not
				// remain alongside the image.
				Clipboard.Clear();
				using (MemoryStream stream = new MemoryStream(IntsStringToByteArray(input)))
				{
					using (var bitMap = image.FromStream(stream))
					{
						Clipboard.SetImage(bitMap);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// First counts the commas, then parses each comma-terminated decimal value into a byte, so
		/// only values followed by a comma are kept: "12,255,7" gives {12, 255} while "12,255,7,"
		/// gives {12, 255, 7}. Input without commas gives an empty array; an empty section or a
		/// value above 255 makes byte.Parse throw.
		/// </summary>
		private byte[] IntsStringToByteArray(string input)
		{
			int numberOfInts = 0;
			for (int index = 0; index < input.Length; )
			{
				int commaLocation = input.Substring(index).IndexOf(',');
				if (commaLocation == -1) break;
				numberOfInts++;
				index += (commaLocation + 1);
			}
			byte[] output = new byte[numberOfInts];
			int start = 0;
			for (int index = 0; index < numberOfInts; index++)
			{
				int commaLocation = input.Substring(start).IndexOf(',');
				if (commaLocation == -1) break;
				string section = input.Substring(start, commaLocation);
				output[index] = byte.Parse(section);
				start += (commaLocation + 1);
			}
			return output;
		}

		/// <summary>
		/// Shrinks to fit inside maxWidth by maxHeight keeping the aspect ratio, and never
		/// enlarges; an image that already fits comes back as a new copy, so the caller always owns
		/// the result.
		/// </summary>
		public System.Drawing.Image ScaleImage(System.Drawing.Image image, int maxWidth, int maxHeight)
		{
			if (image.Width <= maxWidth && image.Height <= maxHeight)
				return new Bitmap(image);
			double ratioX = (double)maxWidth / image.Width;
			double ratioY = (double)maxHeight / image.Height;
			// The smaller ratio wins: 1200 by 800 into 600 by 600 gives ratios 0.5 and 0.75, so
			// 0.5 and a 600 by 400 result.
			double ratio = Math.Min(ratioX, ratioY);

			int newWidth = (int)(image.Width * ratio);
			int newHeight = (int)(image.Height * ratio);

			var newImage = new Bitmap(newWidth, newHeight);

			using (var graphics = Graphics.FromImage(newImage))
				graphics.DrawImage(image, 0, 0, newWidth, newHeight);

			return newImage;
		}

		private void SaveToFile(string xmltext, string name)
		{
			// Only the current millisecond value, 0 to 999, is appended, so two saves of the same
			// name repeat the file name whenever that value matches.
			using (FileStream listfile = CommonStorageLib.CreateFile(name + DateTime.Now.Millisecond.ToString() + ".xml"))
                using (StreamWriter streamId = new StreamWriter(listfile))
                {
                    if (streamId != null)
                    {
                        streamId.Write(xmltext);
                        streamId.Close();
                    }
                }
            
		}

		#region TXTextControlHelpers

		private enum BorderTextType { Preceed, Succeed, Default, None };

		/// <summary>
		/// Builds an RTF group holding the image re-encoded as JPEG and written as hex, with scale
		/// percentages that fit it within 600 wide and 760 tall.
		/// </summary>
		string ImageToRTFString(image image)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				image.Save(memoryStream, ImageFormat.Jpeg);
				byte[] pictureBytes = memoryStream.ToArray();
				StringBuilder sb = new StringBuilder();
				sb.Append(@"{\rtf1\n");
				sb.Append(@"{\pict\jpegblip");
				
				// Each axis is judged on its own: a 1200-pixel width gives (int)(600 / 1200 * 100)
				// = 50, while an axis that already fits uses the overrideScale text unchanged.
				if (image.Width > 600)
				{
					//set width
					int percent = (int)(600d / (float)image.Width * 100d);
					sb.Append(@"\picscalex" + percent.ToString());
				}
				else
				{
					sb.Append(@"\picscalex" + overrideScale);
				}
				if (image.Height > 760)
				{
					//set height
					int percent = (int)(760d / (float)image.Height * 100d);
					sb.Append(@"\picscaley" + percent.ToString());
				}
				else
				{
					sb.Append(@"\picscaley" + overrideScale);
				}
				// Every byte becomes two lowercase hex digits, the form RTF picture data uses.
				for (int index = 0; index < pictureBytes.Length; index++)
					sb.Append(pictureBytes[index].ToString("x2"));
				sb.Append("}}");
				return sb.ToString();
			}
		}

		/// <summary>
		/// Works like ImageToRTFString but against a 540 by 760 page, and multiplies every
		/// percentage by a quarter.
		/// </summary>
		string LogoImageToRtf(image image)
		{
			double pageWidth = 540;
			double pageHeight = 760; // Could be page size based.
			double scaleDown = .25;

			
			int scale;
			// Falls back to 50 when overrideScale is not an integer; a fitting axis then gets
			// (int)(50 * 0.25) = 12, or 25 when overrideScale is "100".
			if (!int.TryParse(overrideScale, out scale))
				scale = 50;

			using (MemoryStream memoryStream = new MemoryStream())
			{
				image.Save(memoryStream, ImageFormat.Jpeg);
				byte[] pictureBytes = memoryStream.ToArray();
				StringBuilder sb = new StringBuilder();
				sb.Append(@"{\rtf1\n");
				sb.Append(@"{\pict\jpegblip");
				
				// An oversized axis gets a quarter of its fit-to-page percentage: a 1080-pixel
				// width gives (int)(540 / 1080 * 100 * 0.25) = 12.
				if (image.Width > pageWidth)
				{
					//set width
					int percent = (int)(pageWidth / image.Width * 100 * scaleDown);
					sb.Append(@"\picscalex" + percent.ToString());
				}
				else
				{
					sb.Append(@"\picscalex" + ((int)(scale * scaleDown)));
				}

				if (image.Height > pageHeight)
				{
					//set height
					int percent = (int)(pageHeight / image.Height * 100 * scaleDown);
					sb.Append(@"\picscaley" + percent.ToString());
				}
				else
				{
					sb.Append(@"\picscaley" + ((int)(scale * scaleDown)));
				}

				for (int index = 0; index < pictureBytes.Length; index++)
					sb.Append(pictureBytes[index].ToString("x2"));
				sb.Append("}}");
				return sb.ToString();
			}
		}

		/// <summary>
		/// Decodes a logo from the stream and converts it with overrideScale forced to "50", so
		/// logos that fit the page come out at 12 percent.
		/// </summary>
		string StreamLogoImageToRTFString(Stream stream)
		{
			using (image imageTryRTF = image.FromStream(stream))
			{
				overrideScale = "50";
				string result = LogoImageToRtf(imageTryRTF);
				// Afterwards overrideScale is set to "100", not to whatever it held before the
				// call.
				overrideScale = "100";
				return result;
			}
		}

		/// <summary>
		/// Returns null for content that is not a readable image. The returned bitmap is a copy,
		/// so it does not depend on the stream, which is disposed on return.
		/// </summary>
		image ImageContext(byte[] value)
		{
			using (MemoryStream memoryStream = new MemoryStream(value))
			{
				try
				{
					using (Bitmap streamBitmap = new Bitmap(memoryStream))
					{
						return new Bitmap(streamBitmap);
					}
				}
				catch
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Draws ink strokes over a copy of an attachment image; the graphic note's content is
		/// preferred over the raw attachment's, and null is returned when neither has content.
		/// </summary>
		private image CombineImageAndInk(RawAttachment raw, ListGraphicNote graphic, byte[] inInkData)
		{
			image block;
			if (graphic != null && graphic.AttachmentContent != null)
			{
				block = ImageContext(graphic.AttachmentContent);
			}
			else if (raw != null && raw.AttachmentContent != null)
			{
				block = ImageContext(raw.AttachmentContent);
			}
			else
			{
				return null;
			}

            using (Ink inkGraphic = new Ink())
            {
                // Ink comes from raw.InkImage when present, else from inInkData; with neither,
                // empty ink is drawn and the result is a plain copy. Loading happens outside the
                // try below, so a load failure reaches the caller rather than yielding null.
                if (raw != null && raw.InkImage != null)
                {
                    inkGraphic.Load(raw.InkImage);
                }
                else if (inInkData != null)
                {
                    inkGraphic.Load(inInkData);
                }

                try
                {
                    // Drawing on a copy lets block be disposed in the finally; an unreadable
                    // attachment leaves block null, this constructor then throws, and the catch
                    // returns null.
                    image fromImage = new Bitmap(block);
                    float scale = 1.0f;

                    // Scales strokes from the device DPI to 96: at an xDPI of 120 the factor is
                    // 0.8.
                    if (uiParameters.xDPI > 0f)
                        scale = (96f / uiParameters.xDPI) * scale;

                    Renderer renderer = new Renderer();
                    using (Graphics g = Graphics.FromImage(fromImage))
                    {
                        renderer.Scale(scale, scale);
                        renderer.Draw(g, inkGraphic.Strokes);
                        return fromImage;
                    }

                }
                catch
                {
                    return null;
                }
                finally
                {
                    block?.Dispose();
                }
            }
		}

        /// <summary>
        /// Splits a TIF into one single-page TIF byte array per page; any other type, judged by a
        /// case-insensitive "tif" prefix that also matches "tiff", is returned unsplit as the same
        /// array in a one-item list.
        /// </summary>
        private List<byte[]> CreatePageByteArrays(byte[] content, string attachmentType)
		{
            if (!attachmentType.StartsWith("tif", StringComparison.OrdinalIgnoreCase))
            {
                // Only TIF are multipage.  Once per page.
                return new List<byte[]>() { content };
            }


			List<byte[]> pageContents = new List<byte[]>();

			try
			{
				// The assembly resolver and codecs are set up on first use and reused while
				// prmImageInitialized stays true.
				if (!prmImageInitialized)
				{
					AppDomain.CurrentDomain.AssemblyResolve += PrmImageUtilities.CurrentDomain_AssemblyResolve;
					rasterCodecs = new RasterCodecs();
					prmImage = new cyviRix.ApplicationServer.Images.PrmImage(rasterCodecs);
					prmImageInitialized = true;
				}
				// Get the page count
				int totalPages = 0;
				using (MemoryStream ms = new MemoryStream(content))
				{
					// Reads the image information to learn the page count before any page is
					// decoded.
					CodecsImageInfo info = rasterCodecs.GetInformation(ms, true);
					totalPages = info.TotalPages;
				}
				for (int pageIndex = 1; pageIndex <= totalPages; pageIndex++  )
				{
					using (MemoryStream ms = new MemoryStream(content))
					{
                        // Each page is loaded from a fresh stream over the whole content, using
                        // 1-based page numbers, and re-saved as a TIF at its own bits per pixel.
                        using (Leadtools.RasterImage tifIm = rasterCodecs.Load(ms, 0, CodecsLoadByteOrder.Rgb, pageIndex, pageIndex))
                        {
                            using (MemoryStream msout = new MemoryStream())
                            {
                                rasterCodecs.Save(tifIm, msout, Leadtools.RasterImageFormat.Tif, tifIm.BitsPerPixel);
                                pageContents.Add(msout.ToArray()); ;
                            }

                        }
                    }
				}

			}
			catch
			{
				// Any failure discards pages already split and returns an empty list, so the
				// caller inserts nothing.
				return new List<byte[]>(); ;
			}
			return pageContents;

		}

		/// <summary>
		/// Writes each page to storage, inserts it by file reference, scales it to the page and
		/// deletes the file, returning one message line per page that could not be inserted; an
		/// empty string also results when there were no pages at all.
		/// </summary>
		private string CreateTifImageFromFile(Attachment attachment, cyviRix.Prm.BusinessObject.RawAttachment raw, ITextControl textControl,
			string attachmentType, ObjectContext context)
		{
			string returnstr = "";
			
			var pageContents  = CreatePageByteArrays(raw.AttachmentContent, attachmentType);
			for (int pageNum = 0; pageNum < pageContents.Count; pageNum++)
			{
                string filename = CreateAttachmentFilename(attachment);
				// Suffixes are added only for multipage content: page 2 of a three-page scan named
				// "scan" becomes "scan_p2.tif".
				string fileNameAppendage = pageContents.Count > 1 ? $"_p{pageNum + 1}" : "";
				string fullImagePath = filename + fileNameAppendage; 
				if (attachmentType.StartsWith("tif", StringComparison.OrdinalIgnoreCase))
				{
					if (!fullImagePath.EndsWith(".tif", StringComparison.OrdinalIgnoreCase))
						fullImagePath += ".tif";
				}
				else
				{
					if (!fullImagePath.EndsWith(attachmentType, StringComparison.OrdinalIgnoreCase))
						fullImagePath += attachmentType;
				}

				using (FileStream fs = CommonStorageLib.CreateFile(fullImagePath))
				using (BinaryWriter w = new BinaryWriter(fs))
				{
					byte[] currentInput = CreateUseableArray(pageContents[pageNum], attachmentType);
					w.Write(currentInput);
					w.Flush();
				}

				var txImage = new TXTextControl.Image()
				{
					SaveMode = ImageSaveMode.FileReference,
					FileName = CommonStorageLib.BaseFolder + fullImagePath,
					FilterIndex = TranslateToFilterIndex(attachmentType, textControl),
					ExportFilterIndex = 4,
					ExportCompressionQuality = 75,
					ExportMaxResolution = 120
				};

				try
				{
					textControl.Images.Add(txImage, -1);
				}
				catch (Exception e)
				{
					// A failed insertion is recorded and the loop goes on; scaling and deletion
					// below still run for that page.
					returnstr += $"Unable to include image for page {pageNum + 1}: {e.Message}\r\n";
				}

				// One scaling value, computed from the image size against the page size, is
				// applied to both axes, keeping the aspect ratio.
				int scaling = ComputeScaling(txImage.Size, new Size((int)textControl.PageSize.Width, (int)textControl.PageSize.Height), attachmentType);
				txImage.HorizontalScaling = scaling;
				txImage.VerticalScaling = scaling;

				// The file is removed after its page is handled, whether or not the insertion
				// succeeded.
				File.Delete(CommonStorageLib.BaseFolder + fullImagePath);
            }
			return returnstr;

		}

		#endregion
		#region TParsing

		private enum FontStyles { Bold, Underline, Strike, Italic };
		/// <summary>
		/// Holds a text range and the font flags collected for it.
		/// </summary>
		private class MarkUp
		{
			public int Start { get; set; }
			public int Length { get; set; }
			public bool Bold { get; set; }
			public bool Italic { get; set; }
			public TXTextControl.FontUnderlineStyle Underline { get; set; }
			public bool Strikeout { get; set; }

			/// <summary>
			/// Matches commands case-insensitively and only ever turns a flag on; the spelling
			/// "strikethru" is required and any other command is ignored.
			/// </summary>
			public void SetCommand(string command)
			{
				switch (command.ToLower())
				{
					case "bold":
						Bold = true;
						return;
					case "italic":
						Italic = true;
						return;
					case "underline":
						Underline = FontUnderlineStyle.Single;
						return;
					case "strikethru":
						Strikeout = true;
						return;
					default:
						return;
				}
			}

		}

		#endregion
	}
}
