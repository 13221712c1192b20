/*
 * Splits a transcribed note, given as RTF or plain text, into sections marked by bracketed tags
 * such as "[cc]". A hidden RichTextBox finds each tag's position and cuts out the text up to the
 * next tag, keeping both RTF and plain forms. Setting RawFileText clears the three tables and
 * parses again. The indexer, StandAlone and TranscribedID read the results, and MergeInNote
 * appends the RTF sections onto the visit's comment record and stamps the voice attachment with
 * the merge time.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using System.Text;

namespace cyviRix.FrameworkBO.Util.Voice
{
	public class InNoteTextSection
	{
		
		private bool isTextRTF;
		/// <summary>
		/// Defaults to true, so the indexer returns RTF sections unless a caller switches it off.
		/// </summary>
		private bool returnRTF = true;
		private Hashtable rtfTextSection;
		private Hashtable plainTextSection;
		/// <summary>
		/// Tags are lower case and unique, which matters because the tables are filled with
		/// Hashtable.Add. Both "vitals" and "vital" are kept, and MergeInNote appends both into
		/// VitalComment.
		/// </summary>
		private string[] inNoteSections = new string[]{"id"		,"cc"		,"ros"		,
														"pe"		,"rx"		,"hpi"		,
														"dx"		,"hx"		,"so"		,
														"sp"		,"plan"		,"stand alone", "vitals",
														"vital" };

		private string rawFileText;
		private string rawRTFText;
		/// <summary>
		/// Maps each lower-case tag to the character index of its opening bracket in the box's
		/// text. A tag that is not found has no entry.
		/// </summary>
		private Hashtable startPosition;

		public InNoteTextSection()
		{
			rtfTextSection = new Hashtable();			
			plainTextSection = new Hashtable();
			startPosition = new Hashtable();
		}

		/// <summary>
		/// Only the first occurrence of a tag is recorded. RichTextBoxFinds.None does not include
		/// MatchCase, so "[CC]" also matches.
		/// </summary>
		private void FindTextTag(string tag, RichTextBox rtf)
		{
			int findedPos = rtf.Find("[" + tag + "]", RichTextBoxFinds.None);
			if(findedPos > -1)
			{
				startPosition.Add(tag.ToLower(), findedPos);
			}
		}

		/// <summary>
		/// Orders the boxed int positions ascending so AssignTextSection can find the nearest
		/// following tag.
		/// </summary>
		private class ComparePosition : IComparer
		{
			public ComparePosition()
			{						
			}
			#region IComparer Members

			int IComparer.Compare(object x, object y)
			{
				if((int)x > (int)y)
				{
					return 1;
				}
				else if((int)x < (int)y)
				{
					return -1;
				}
				return 0;
			}

			#endregion
		}

		/// <summary>
		/// The section starts just after the closing bracket. For example, "cc" found at 10 gives
		/// startPos 10 + 2 + 2 = 14.
		/// </summary>
		private void AssignTextSection(string tag, RichTextBox rtf)
		{
			if(startPosition.ContainsKey(tag))
			{
				int startPos = ((int)startPosition[tag.ToLower()]) + tag.Length + 2;
				int endPos = rtf.TextLength;

				// The id section ends at the first newline after the tag. For "[id] 123\n[cc]...",
				// startPos is 4 and the newline is at 4 in the selection, so endPos is 8. A
				// newline directly after the tag (index 0) fails the > 0 test, and the section
				// then runs to the end of the text.
				if(tag.ToLower() == "id")
				{
					rtf.SelectionStart = startPos;
					rtf.SelectionLength = endPos - startPos;
					string selectedText = rtf.SelectedText;
					if(selectedText.IndexOf("\n") > 0)
					{
						endPos = selectedText.IndexOf("\n") + startPos;
					}
				}
				else
				{
					// The list includes this tag's own position, but that position is below
					// startPos and is skipped.
					ArrayList positions = new ArrayList(startPosition.Values);
					positions.Sort(new ComparePosition());

					for(int i=0; i < positions.Count; i++)
					{
						// Positions are sorted ascending, so the first one at or past startPos is the
						// nearest following tag; when none follows, endPos stays at the end of the
						// text.
						if((int)positions[i] >= startPos)
						{
							endPos = (int)positions[i];
							break;
						}
					}
				}


				// Adjacent tags give an empty range, so no entry is stored and the indexer returns
				// null for that tag.
				if(endPos > startPos)
				{
					rtf.SelectionStart = startPos;
					rtf.SelectionLength = endPos - startPos;
				
					string selRtf = rtf.SelectedRtf;
					string selText = rtf.SelectedText;

					if(!ImportTranscribedFile.IsStringEmpty(selRtf))
					{
						rtfTextSection.Add(tag.ToLower(), selRtf);
					}

					if(!ImportTranscribedFile.IsStringEmpty(selText))
					{
						plainTextSection.Add(tag.ToLower(), selText);
					}
				}
				
			}
		}

		private void ProcessTranscribedText()
		{
			startPosition.Clear();
			rtfTextSection.Clear();
			plainTextSection.Clear();

			using(RichTextBox rtf = new RichTextBox())
			{
				rtf.Text = "";

				if(!ImportTranscribedFile.IsStringEmpty(rawFileText))
				{				
					// RTF is detected by a case-insensitive "{\rtf" prefix. Text of five
					// characters or fewer is always loaded as plain text.
					if(rawFileText.Length > 5 && rawFileText.Substring(0,5).ToLower() == "{\\rtf")
					{
						rtf.Rtf = rawFileText;
						isTextRTF = true;
					}
					else
					{
						rtf.Text = rawFileText;
						isTextRTF = false;
					}

					// Every tag is located before any section is assigned, because each section's
					// end depends on the positions of all the others.
					for(int i=0;i<inNoteSections.Length;i++)
					{                    
						FindTextTag(inNoteSections[i], rtf);
					}

					foreach (string section in inNoteSections)
					{
						AssignTextSection(section, rtf);
					}

					// Keeps the whole document as the box re-serialises it. StandAlone and
					// RawFileAsRTF read this value.
					rawRTFText = rtf.Rtf;
				}
			}
		}
		
		/// <summary>
		/// Drops anything after the last '}'. Input with no '}' is returned unchanged.
		/// </summary>
		private string TrimEndOfRTF(string rtf)
		{
			StringBuilder sb = new StringBuilder(rtf);
			for(int i=sb.Length;i>0;i--)
			{
				if(sb[i-1] == '}')
				{
					return rtf.Substring(0, i);
				}
			}		

			return rtf;
		}

		/// <summary>
		/// Merges two RTF documents. The original is loaded first, and one that holds no visible
		/// text is treated as empty.
		/// </summary>
		private string AppendText(string orginalText, string appendText)
		{
			string mergedText;

			if(!ImportTranscribedFile.IsStringEmpty(orginalText))
			{
				using(RichTextBox rtf = new RichTextBox())
				{
					rtf.Rtf = orginalText;
					if(ImportTranscribedFile.IsStringEmpty(rtf.Text))
					{
						orginalText = String.Empty;
					}
				}
			}



			if(!ImportTranscribedFile.IsStringEmpty(orginalText) &&
				!ImportTranscribedFile.IsStringEmpty(appendText))
			{
				// Drops the original's final '}' and the appended document's first six characters,
				// so the appended body continues inside the original group. Loading the result
				// into a box and reading it back re-serialises the merged RTF.
				appendText = TrimEndOfRTF(appendText);
				orginalText = TrimEndOfRTF(orginalText);

				using(RichTextBox rtf = new RichTextBox())
				{
					rtf.Rtf = orginalText.Substring(0, orginalText.Length-1) + 
						appendText.Substring(6, appendText.Length-6);
					mergedText = rtf.Rtf;
				}
			}
			else if(!ImportTranscribedFile.IsStringEmpty(appendText))
			{
				mergedText = appendText;
			}
			else if(!ImportTranscribedFile.IsStringEmpty(orginalText))
			{
				mergedText = orginalText;
			}
			else
			{
				mergedText = null;
			}

			return mergedText;
		}

		/// <summary>
		/// Keys are lower-cased before lookup, so matching is case-insensitive. A missing section
		/// gives null.
		/// </summary>
		public string this[string key]
		{
			get
			{
				if(returnRTF)
				{
					if(rtfTextSection != null)
					{
						if(rtfTextSection.ContainsKey(key.ToLower()))
						{
							return (string)rtfTextSection[key.ToLower()];
						}
						else
						{
							return null;
						}
					}
					else
					{
						return null;
					}
				}
				else
				{
					if(plainTextSection != null)
					{
						if(plainTextSection.ContainsKey(key.ToLower()))
						{
							return (string)plainTextSection[key.ToLower()];
						}
						else
						{
							return null;
						}
					}
					else
					{
						return null;
					}
				}
			}
		}

		/// <summary>
		/// Looks first for a Visit with this VoiceAttachmentUid, then for a
		/// ViewVoiceAttachmentReport row. It returns Guid.Empty when neither yields a visit.
		/// </summary>
		public Guid FindVisitUid(Guid voiceAttachmentUid, Neo.Core.ObjectContext context)
		{			
			Guid visitUid = Guid.Empty;
			if(voiceAttachmentUid != Guid.Empty)
			{				
				cyviRix.Prm.BusinessObject.VisitFactory visitFactory = new cyviRix.Prm.BusinessObject.VisitFactory(context);
				cyviRix.Prm.BusinessObject.Visit visit = visitFactory.FindFirst("VoiceAttachmentUid = {0}", voiceAttachmentUid);

				if(visit != null)
				{
					visitUid = visit.VisitUid;
				}
				else
				{
					cyviRix.Prm.BusinessObject.ViewVoiceAttachmentReport vvar = 
						(cyviRix.Prm.BusinessObject.ViewVoiceAttachmentReport)
						context.GetObjectFromTable("ViewVoiceAttachmentReport",
						new object[]{voiceAttachmentUid}, null, 
						Neo.Core.ObjectContext.LoadRules.Default);

					if(vvar != null)
					{
						if(vvar.VisitUid != Guid.Empty)
						{
							visitUid = vvar.VisitUid;
						}
					}
				}
			}

			return visitUid;
		}

		public void MergeInNote(Guid voiceAttachmentUid, 
								Guid visitUid,
								Neo.Core.ObjectContext context,
								bool saveContextChanges)
		{
			if(voiceAttachmentUid != Guid.Empty)
			{
				/*	This check is needed to run a proper upgrade.	*/
				if(visitUid == Guid.Empty)
				{
					visitUid = FindVisitUid(voiceAttachmentUid, context);
				}

				if(visitUid != Guid.Empty)
				{				
					cyviRix.Prm.BusinessObject.VoiceAttachment voiceAttachment =
						(cyviRix.Prm.BusinessObject.VoiceAttachment)
						context.GetObjectFromTable("VoiceAttachment", 
						new object[]{voiceAttachmentUid}, null,
						Neo.Core.ObjectContext.LoadRules.Default);

					cyviRix.Prm.BusinessObject.VisitCommentFactory vcf = 
						new cyviRix.Prm.BusinessObject.VisitCommentFactory(context);
					cyviRix.Prm.BusinessObject.VisitComment vc;

					// The first existing comment for the visit is reused. Otherwise a new one is
					// created with DisplayOrder 1.
					vc = vcf.FindFirst("VisitUid = {0}", visitUid);
					if(vc == null)
					{
						vc = vcf.CreateObject();
						vc.VisitUid = visitUid;
						vc.DisplayOrder = 1;
					}

					if(voiceAttachment != null && vc != null)
					{
						// Each section is appended after any text already stored, so merging the
						// same note twice adds its sections twice.
						vc.CCComment =  AppendText(vc.CCComment, this["cc"]);
						vc.DXComment =  AppendText(vc.DXComment, this["dx"]);
						vc.RXComment =  AppendText(vc.RXComment, this["rx"]);
						vc.HpiComment = AppendText(vc.HpiComment, this["hpi"]);
						vc.PEComment = AppendText(vc.PEComment, this["pe"]);
						vc.RosComment = AppendText(vc.RosComment, this["ros"]);
						vc.PlanComment = AppendText(vc.PlanComment, this["plan"]);
						vc.SOComment = AppendText(vc.SOComment, this["so"]);
						vc.SPComment = AppendText(vc.SPComment, this["sp"]);
						vc.VitalComment = AppendText(vc.VitalComment, this["vitals"]);
						vc.VitalComment = AppendText(vc.VitalComment, this["vital"]);

						voiceAttachment.DateMerged = DateTime.Now;

						// When false, the changes stay in the context for the caller to save.
						if(saveContextChanges)
						{
							context.SaveChanges(true);
						}
					}
				}
			}
		}

		public string StandAlone
		{
			get
			{
				// If the note has no "stand alone" section but has text, everything after the
				// first line of the whole document is returned as RTF.
				string standalone = string.Empty;
				standalone = this["stand alone"];
			
				using(RichTextBox rtf = new RichTextBox())
				{
					rtf.Rtf = this.rawRTFText;			
					if(!ImportTranscribedFile.IsStringEmpty(rtf.Text)
						&& ImportTranscribedFile.IsStringEmpty(standalone))
					{
						// With no newline, IndexOf gives -1, so this is 0 and the else branch
						// returns an empty string.
						int truncateTextPosition = rtf.Text.IndexOf("\n") + 1;
						if(truncateTextPosition > 0)
						{							
							// this can be negative during upgrades
							if(rtf.TextLength - truncateTextPosition < 0)
							{
								truncateTextPosition = 0;
							}

							rtf.SelectionStart = truncateTextPosition;
							rtf.SelectionLength = rtf.TextLength - truncateTextPosition;							
							standalone = rtf.SelectedRtf;
						}
						else
						{
							standalone = string.Empty;
						}
					}
				}
			
				return standalone;
			}
		}

		public string TranscribedID
		{
			get
			{
				// Switches to plain text only for this read and then restores the caller's
				// setting.
				bool returnTypeOn = returnRTF;
				returnRTF = false;

				string id = this["id"];

				returnRTF = returnTypeOn;

				// A missing id yields an empty builder. Only numeric characters and '-' are kept,
				// so " 12-34a" becomes "12-34".
				StringBuilder digitOnly = new StringBuilder(id);
				for(int i= digitOnly.Length-1;i>= 0;i--)
				{
					if(!Char.IsNumber(digitOnly[i]) && digitOnly[i] != '-')
					{
						digitOnly.Remove(i,1);
					}
				}

				return digitOnly.ToString();
			}
		}

		public bool IsTextRTF
		{
			get
			{
				return this.isTextRTF;
			}
		}

		public bool ReturnRTF
		{
			get
			{
				return returnRTF;
			}
			set
			{
				returnRTF = value;
			}
		}

		public string RawFileText
		{
			get
			{
				return this.rawFileText;
			}
			// Assigning parses the text at once and replaces all earlier results.
			set
			{
				rawFileText = value;
				ProcessTranscribedText();
			}
		}

		public string RawFileAsRTF
		{
			get
			{
				return this.rawRTFText;
			}
		}
	}
}
