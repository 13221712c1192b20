using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DataFormatters
{
	/// <summary>
	/// The VisitContentSource class provides an interpreter for VisitPE transaction objects and
	/// is used to build a RichText of the expanded PE information for the visit.
	/// </summary>
	public partial class VisitContentSource : ContentSourceBase
	{
		#region Private Methods

		// The root node in the tree must be setup before use

		// Locate the system nodes in tree -- one for left if bilateral one for right if bilateral
		private void LocateParentSystemNode( VisitPE visitPE, out PETreeNode leftParentSystem, out PETreeNode rightParentSystem )
		{
			// A null name is treated as empty, so the lookup then searches for "", "Left " or
			// "Right ".
			string parentSystemName = (visitPE.PEParentSystemName == null) ? string.Empty : visitPE.PEParentSystemName.Trim();

			if( visitPE.IsPEParentSystemBilateral )
			{
				// The name is built exactly as the system node names are built, with a "Left " or
				// "Right " prefix, so that this lookup matches them.
				leftParentSystem = root.Contains( "Left " + parentSystemName );
				rightParentSystem = root.Contains( "Right " + parentSystemName );
			}
			else
			{
				// For a parent system that is not bilateral, the result is returned in the left
				// slot and the right slot is always null.
				leftParentSystem = root.Contains( parentSystemName );
				rightParentSystem = null;
			}

			return;
		}

		// Create a new system node in the tree if node doesn't already exist
		private void CreateSystemNode( VisitPE visitPE, PETreeNode parentSystem )
		{
			string systemName = (visitPE.PESystemName == null) ? string.Empty : visitPE.PESystemName.Trim();

			PETreeNode leftSystemNode = null;
			PETreeNode rightSystemNode = null;

			// Arrange the data the nodes
			if( visitPE.IsPESystemBilateral )
			{
				// Actually the default for the bilaterality flag is null, not 0, so this test
				// is the same as the next one except that it works for null bilateral flags.
				if( !visitPE.BilateralityValueNull.HasValue
					|| visitPE.BilateralityValue == VisitPEBase.BilateralityValues.NotBilateral )
				{
					leftSystemNode = parentSystem.Contains( systemName );

					if( leftSystemNode == null )
					{
						leftSystemNode = new PETreeNode( systemName );
						parentSystem.Add( leftSystemNode );
					}
				}
				else
				{
					// LeftOnly, RightOnly and BothSides choose which of the prefixed nodes exist.
					// BothSides creates both, so the same finding is recorded twice.
					if( visitPE.BilateralityValue == VisitPEBase.BilateralityValues.LeftOnly
						|| visitPE.BilateralityValue == VisitPEBase.BilateralityValues.BothSides )
					{
						leftSystemNode = parentSystem.Contains( "Left " + systemName );

						if( leftSystemNode == null )
						{
							leftSystemNode = new PETreeNode( "Left " + systemName );
							parentSystem.Add( leftSystemNode );
						}
					}


					if( visitPE.BilateralityValue == VisitPEBase.BilateralityValues.RightOnly
						|| visitPE.BilateralityValue == VisitPEBase.BilateralityValues.BothSides )
					{
						rightSystemNode = parentSystem.Contains( "Right " + systemName );

						if( rightSystemNode == null )
						{
							rightSystemNode = new PETreeNode( "Right " + systemName );
							parentSystem.Add( rightSystemNode );
						}
					}
				}
			}
			else
			{
				leftSystemNode = parentSystem.Contains( systemName );

				if( leftSystemNode == null )
				{
					leftSystemNode = new PETreeNode( systemName );
					parentSystem.Add( leftSystemNode );
				}
				rightSystemNode = null;
			}

			// Wait to do this until both sides are setup so if one node isn't setup
			// properly the other will still populate with what it can.
			if( leftSystemNode != null )
			{
				CreateSymptomNode( visitPE, leftSystemNode );
			}

			if( rightSystemNode != null )
			{
				CreateSymptomNode( visitPE, rightSystemNode );
			}
		}

		// Locate the System nodes in tree -- one for left if bilateral one for right if bilateral
		private void LocateSystemNode( VisitPE visitPE, out PETreeNode leftSystemNode, out PETreeNode rightSystemNode )
		{
			string systemName = (visitPE.PESystemName == null) ? string.Empty : visitPE.PESystemName.Trim();
			// Both outputs start as null, so callers can test either one even when no parent
			// system is found.
			leftSystemNode = rightSystemNode = null;

			// Find where the parent system node was saved in the tree
			PETreeNode leftParentSystem;
			PETreeNode rightParentSystem;
			LocateParentSystemNode( visitPE, out leftParentSystem, out rightParentSystem );

			// The left parent is searched first. If a right parent also exists, its results are
			// assigned afterwards.
			if( leftParentSystem != null )
			{
				// Find in the tree where the system node was created and then work down
				if( visitPE.IsPESystemBilateral )
				{
					leftSystemNode = leftParentSystem.Contains( "Left " + systemName );
					rightSystemNode = leftParentSystem.Contains( "Right " + systemName );
				}
				else
				{
					leftSystemNode = leftParentSystem.Contains( systemName );
				}
			}
			
			// This block runs after the left-parent block, so its assignments are the ones that
			// remain.
			if( rightParentSystem != null )
			{
				// Find in the tree where the system node was created and then work down
				if( visitPE.IsPESystemBilateral )
				{
					leftSystemNode = rightParentSystem.Contains( "Left " + systemName );
					rightSystemNode = rightParentSystem.Contains( "Right " + systemName );
				}
				else
				{
					rightSystemNode = rightParentSystem.Contains( systemName );
				}
			}
		}

		// Create a new symptom node in the tree if node doesn't already exist
		private void CreateSymptomNode( VisitPE visitPE, PETreeNode system )
		{
			// The same normalization is used when creating and when locating symptoms, so that the
			// names match.
			string symptomName = FormatSymptomName( visitPE );
			PETreeNode leftSymptomNode = null;
			PETreeNode rightSymptomNode = null;

			// Arrange the data in the tree
			if( visitPE.IsPESymptomBilateral )
			{
				// Actually the default for the bilaterality flag is null, not 0, so this test
				// is the same as the next one except that it works for null bilateral flags.
				if( !visitPE.BilateralityValueNull.HasValue
					|| visitPE.BilateralityValue == VisitPEBase.BilateralityValues.NotBilateral )
				{
					leftSymptomNode = system.Contains( symptomName );

					if( leftSymptomNode == null )
					{
						leftSymptomNode = new PETreeNode( symptomName );
						system.Add( leftSymptomNode );
					}
				}
				else
				{
					if( visitPE.BilateralityValue == VisitPEBase.BilateralityValues.LeftOnly
						|| visitPE.BilateralityValue == VisitPEBase.BilateralityValues.BothSides )
					{
						leftSymptomNode = system.Contains( "Left " + symptomName );

						if( leftSymptomNode == null )
						{
							leftSymptomNode = new PETreeNode( "Left " + symptomName );
							system.Add( leftSymptomNode );
						}
					}


					if( visitPE.BilateralityValue == VisitPEBase.BilateralityValues.RightOnly
						|| visitPE.BilateralityValue == VisitPEBase.BilateralityValues.BothSides )
					{
						rightSymptomNode = system.Contains( "Right " + symptomName );

						if( rightSymptomNode == null )
						{
							rightSymptomNode = new PETreeNode( "Right " + symptomName );
							system.Add( rightSymptomNode );
						}
					}
				}
			}
			else
			{
				leftSymptomNode = system.Contains( symptomName );

				if( leftSymptomNode == null )
				{
					leftSymptomNode = new PETreeNode( symptomName );
					system.Add( leftSymptomNode );
				}
				rightSymptomNode = null;
			}

			// Wait to create the nodes until both sides are property setup
			// so that when one side is in error the other side still gets displayed.
			if( leftSymptomNode != null )
			{
				CreateDescriptionNode( visitPE, leftSymptomNode );
			}

			if( rightSymptomNode != null )
			{
				CreateDescriptionNode( visitPE, rightSymptomNode );
			}
		}

		// Locate the Symptom nodes in tree -- one for left if bilateral one for right if bilateral
		private void LocateSymptomNode( VisitPE visitPE, out PETreeNode leftSymptomNode, out PETreeNode rightSymptomNode )
		{
			// This must match the name used in CreateSymptomNode, or nodes created there will not
			// be found here.
			string symptomName = FormatSymptomName( visitPE );
			leftSymptomNode = rightSymptomNode = null;

			// Locate the system node in the tree
			PETreeNode leftSystemNode;
			PETreeNode rightSystemNode;
			LocateSystemNode( visitPE, out leftSystemNode, out rightSystemNode );

			if( leftSystemNode != null )
			{
				// Find where symptom node was created and then work down
				if( visitPE.IsPESymptomBilateral )
				{
					leftSymptomNode = leftSystemNode.Contains( "Left " + symptomName );
					rightSymptomNode = leftSystemNode.Contains( "Right " + symptomName );
				}
				else
				{
					leftSymptomNode = leftSystemNode.Contains( symptomName );
				}
			}

			if( rightSystemNode != null )
			{
				// Find where symptom node was created and then work down
				if( visitPE.IsPESymptomBilateral )
				{
					leftSymptomNode = rightSystemNode.Contains( "Left " + symptomName );
					rightSymptomNode = rightSystemNode.Contains( "Right " + symptomName );
				}
				else
				{
					rightSymptomNode = rightSystemNode.Contains( symptomName );
				}
			}
		}

		private string FormatSymptomName( VisitPE visitPE )
		{
			string symptomName = (visitPE.PESymptomName == null) ? string.Empty : visitPE.PESymptomName.Trim();

			// Business Rules -- remove symptoms that have special meaning, i.e. "Overall"
			symptomName = symptomName.Replace( "<Overall>", string.Empty );

			// A single asterik indicates a label for the PESymptom in the UI.
			// The label is denoted by a leading asterik, followed by the text
			// and an optional ending colon; both markers are removed.
			if( symptomName.StartsWith( "*" ) )
			{
				// The colon is stripped only for labels that start with "*". "*Gait:" becomes
				// "Gait", while "Gait:" stays unchanged.
				symptomName = symptomName.Remove( 0, 1 );

				if( symptomName.EndsWith( ":" ) )
				{
					symptomName = symptomName.Substring( 0, symptomName.Length - 1 );
				}
			}

			return symptomName;
		}

		// Create a new description node in the tree if node doesn't already exist
		private void CreateDescriptionNode( VisitPE visitPE, PETreeNode symptom )
		{
			string descriptionName = (visitPE.PEDescriptionName == null) ? string.Empty : visitPE.PEDescriptionName.Trim();

			// Remove the end selected "_" marker Business Rule
			if( descriptionName.EndsWith( "_" ) )
			{
				// Only one trailing "_" is removed. A name such as "x__" becomes "x_".
				descriptionName = descriptionName.Substring( 0, descriptionName.Length - 1 );
			}

			// Strip out the bilaterality indication to put in the tree nodes
			if( descriptionName.StartsWith( "Left and right " ) )
			{
				// "Left and right " is 15 characters, "Left " is 5 and "Right " is 6. The longer
				// prefix must be tested first, because "Left and right x" also starts with "Left
				// ".
				descriptionName = descriptionName.Remove( 0, 15 );
			}
			else if( descriptionName.StartsWith( "Left " ) )
			{
				descriptionName = descriptionName.Remove( 0, 5 );
			}
			else if( descriptionName.StartsWith( "Right " ) )
			{
				descriptionName = descriptionName.Remove( 0, 6 );
			}

			// Append the notes if present
			if( visitPE.Notes != null && visitPE.Notes.Length > 0 )
			{
				// Notes become part of the node name. Two findings with the same description but
				// different notes therefore get separate nodes instead of being merged.
				descriptionName = descriptionName + " " + visitPE.Notes;
			}

			// Descriptions that are bilateral at this level go under "Left "/"Right " subnodes of
			// the symptom, not directly under it. The list and text formatters treat a child with
			// children as such a subnode.
			if( IsBilateralAtThisLevel( PEState.NextDescription, visitPE ) )
			{
				CreateDescriptionSubnode( visitPE, symptom, descriptionName );
			}
			else
			{
				// Lookup is by name only. A duplicate finding keeps the abnormal and deleted flags
				// of whichever row created the node first.
				PETreeNode description = symptom.Contains( descriptionName );

				if( description == null )
				{
					// Abnormal means NormalFlag is explicitly false.
					description = new PETreeNode( descriptionName, visitPE.NormalFlag == false, visitPE.IsDelete );
					symptom.Add( description );
				}
			}
		}

		// Create a new bilateral subnode for the description as Left and Right nodes
		private void CreateDescriptionSubnode( VisitPE visitPE, PETreeNode symptom, string name )
		{
			PETreeNode leftNode = null;
			PETreeNode rightNode = null;

			if( visitPE.BilateralityValue == VisitPEBase.BilateralityValues.LeftOnly
				|| visitPE.BilateralityValue == VisitPEBase.BilateralityValues.BothSides )
			{
				// The subnode names keep the trailing space so that, when rendered, the subnode
				// name runs straight into its descriptions, e.g. "Left " + "swelling".
				leftNode = symptom.Contains( "Left " );

				if( leftNode == null )
				{
					// Side subnodes are never marked abnormal themselves; emphasis comes only from
					// their child descriptions.
					leftNode = new PETreeNode( "Left ", false, visitPE.IsDelete );
					symptom.Add( leftNode );

				}
			}

			if( visitPE.BilateralityValue == VisitPEBase.BilateralityValues.RightOnly
				|| visitPE.BilateralityValue == VisitPEBase.BilateralityValues.BothSides )
			{
				rightNode = symptom.Contains( "Right " );

				if( rightNode == null )
				{
					rightNode = new PETreeNode( "Right ", false, visitPE.IsDelete );
					symptom.Add( rightNode );
				}
			}

			// One description instance is added under both the Left and Right subnodes, so for
			// BothSides the two sides share one node object and its flags.
			PETreeNode description = new PETreeNode( name, visitPE.NormalFlag == false, visitPE.IsDelete );

			if( leftNode != null ) 
			{
				if( leftNode.Contains( name ) == null )
				{
					leftNode.Add( description );
				}
			}

			if( rightNode != null ) 
			{
				if( rightNode.Contains( name ) == null )
				{
					rightNode.Add( description );
				}
			}
		}

		// Format all the system nodes as list nodes -- single or multiple parent child relationship
		private string FormatAsListSystemPENodes( PETreeNode parentSystem )
		{
			ArrayList formattedNodes = new ArrayList();

			LinkedList<PETreeNode> children = parentSystem.GetChildren();
			for( LinkedListNode<PETreeNode> child = children.First; child != null; child = child.Next )
			{
				// Each system header is followed by its symptom lines in the same list, which
				// keeps the tree order.
				formattedNodes.Add(
					"<underline>"
					+ child.Value.Name
					+ "</underline><newline/>" );

				FormatAsListSymptomPENodes( child.Value, ref formattedNodes );
			}

			// With fewer than two entries, such as a single system header with no symptom lines,
			// only a newline is returned.
			if( formattedNodes.Count > 1 )
			{
				StringBuilder bld = new StringBuilder();
				foreach( string token in formattedNodes )
				{
					bld.Append( token );
				}

				return bld.ToString();
			}
			else
			{
				return newlineInXml;
			}
		}

		// Format all the symptom nodes in a list as created -- named per system
		private void FormatAsListSymptomPENodes( PETreeNode system, ref ArrayList nodeStrings )
		{
			ArrayList formattedNodes = new ArrayList();

			LinkedList<PETreeNode> children = system.GetChildren();
			for( LinkedListNode<PETreeNode> child = children.First; child != null; child = child.Next )
			{
				FormatAsListDescriptionPENodes( child.Value, ref formattedNodes );

				// Arrange in the found order
				if( formattedNodes.Count > 0 )
				{
					// A symptom line is written only when at least one description survives the
					// deleted filter. Otherwise the symptom is left out entirely.
					nodeStrings.Add(
						tableSeparator
						+ child.Value.Name + " "
						+ CommaSeparatedList( formattedNodes, " and " )
						+ newlineInXml );
				}
				// The buffer is cleared for each symptom so that descriptions do not carry over to
				// the next one.
				formattedNodes.Clear();
			}
		}

		// Format all the description nodes in the list as created -- appended only to symptom
		private void FormatAsListDescriptionPENodes( PETreeNode symptom, ref ArrayList nodeStrings )
		{
			LinkedList<PETreeNode> nodeLinks = symptom.GetChildren();
			for( LinkedListNode<PETreeNode> nodeLink = nodeLinks.First; nodeLink != null; nodeLink = nodeLink.Next )
			{
				LinkedList<PETreeNode> children = nodeLink.Value.GetChildren();
				// A child that has its own children is a side subnode. Its name, "Left " or "Right
				// ", is put in front of the joined descriptions, e.g. "Left swelling and redness".
				if( children != null && children.Count > 0 )
				{
					ArrayList formattedNodes = new ArrayList();
					for( LinkedListNode<PETreeNode> child = children.First; child != null; child = child.Next )
					{
						// Deleted findings are kept in the tree but never rendered.
						if( !child.Value.IsDeleted )
						{
							if( child.Value.Abnormal )
							{
								formattedNodes.Add( "<bold>" + child.Value.Name + "</bold>" );
							}
							else
							{
								formattedNodes.Add( child.Value.Name );
							}
						}
					}

					// Only add node if there are undeleted children
					if( formattedNodes.Count > 0 )
					{
						nodeStrings.Add(
							nodeLink.Value.Name
							+ CommaSeparatedList( formattedNodes, " and " ) );
					}
				}
				else
				{
					if( !nodeLink.Value.IsDeleted )
					{
						if( nodeLink.Value.Abnormal )
						{
							nodeStrings.Add( "<bold>" + nodeLink.Value.Name + "</bold>" );
						}
						else
						{
							nodeStrings.Add( nodeLink.Value.Name );
						}
					}
				}
			}
		}

		// List the nodes by system with names inline
		private string FormatAsTextSystemPENodes( PETreeNode parentSystem )
		{
			ArrayList formattedNodes = new ArrayList();

			LinkedList<PETreeNode> children = parentSystem.GetChildren();
			for( LinkedListNode<PETreeNode> child = children.First; child != null; child = child.Next )
			{
				formattedNodes.Add(
					"<underline>"
					+ child.Value.Name
					+ "</underline>" );

				FormatAsTextSymptomPENodes( child.Value, ref formattedNodes );
			}

			// Unlike the list format, a single header is still rendered here.
			if( formattedNodes.Count > 0 )
			{
				return NamedSemicolonSeparatedList( formattedNodes ) + newlineInXml;
			}
			else
			{
				return newlineInXml;
			}
		}

		// List the symptom nodes per system but without the system name -- named inline
		private void FormatAsTextSymptomPENodes( PETreeNode system, ref ArrayList nodeStrings )
		{
			ArrayList formattedNodes = new ArrayList();

			LinkedList<PETreeNode> children = system.GetChildren();
			for( LinkedListNode<PETreeNode> child = children.First; child != null; child = child.Next )
			{
				FormatAsTextDescriptionPENodes( child.Value, ref formattedNodes );

				// Arrange in the order they were found
				if( formattedNodes.Count > 0 )
				{
					nodeStrings.Add(
						child.Value.Name + " "
						+ CommaSeparatedList( formattedNodes, " and " ) );
				}
				formattedNodes.Clear();
			}
		}

		// List the description nodes within each symptom in a list per system -- inline
		private void FormatAsTextDescriptionPENodes( PETreeNode symptom, ref ArrayList nodeStrings )
		{
			LinkedList<PETreeNode> nodeLinks = symptom.GetChildren();
			for( LinkedListNode<PETreeNode> nodeLink = nodeLinks.First; nodeLink != null; nodeLink = nodeLink.Next )
			{
				LinkedList<PETreeNode> children = nodeLink.Value.GetChildren();
				if( children != null && children.Count > 0 )
				{
					ArrayList formattedNodes = new ArrayList();
					for( LinkedListNode<PETreeNode> child = children.First; child != null; child = child.Next )
					{
						if( !child.Value.IsDeleted )
						{
							if( child.Value.Abnormal )
							{
								formattedNodes.Add( "<bold>" + child.Value.Name + "</bold>" );
							}
							else
							{
								formattedNodes.Add( child.Value.Name );
							}
						}
					}

					// Only add node if there are undeleted children
					if( formattedNodes.Count > 0 )
					{
						nodeStrings.Add(
							nodeLink.Value.Name
							+ CommaSeparatedList( formattedNodes, " and " ) );
					}
				}
				else
				{
					if( !nodeLink.Value.IsDeleted )
					{
						if( nodeLink.Value.Abnormal )
						{
							nodeStrings.Add( "<bold>" + nodeLink.Value.Name + "</bold>" );
						}
						else
						{
							nodeStrings.Add( nodeLink.Value.Name );
						}
					}
				}
			}
		}

		// List the abnormal nodes by system with names inline
		private string FormatAsTextAbnormalSystemPENodes( PETreeNode parentSystem )
		{
			ArrayList formattedNodes = new ArrayList();

			LinkedList<PETreeNode> children = parentSystem.GetChildren();
			for( LinkedListNode<PETreeNode> child = children.First; child != null; child = child.Next )
			{
				// Systems and symptoms with no abnormal findings are skipped, so normal sections
				// never show up in the abnormal-only output.
				if( HasAbnormalNodes( child.Value ) )
				{
					formattedNodes.Add(
						"<underline>"
						+ child.Value.Name
						+ "</underline>" );

					FormatAsTextAbnormalSymptomPENodes( child.Value, ref formattedNodes );
				}
			}

			if( formattedNodes.Count > 0 )
			{
				return NamedSemicolonSeparatedList( formattedNodes ) + newlineInXml;
			}
			else
			{
				return newlineInXml;
			}
		}

		// List the abnormal symptom nodes per system but without the system name -- named inline
		private void FormatAsTextAbnormalSymptomPENodes( PETreeNode system, ref ArrayList nodeStrings )
		{
			ArrayList formattedNodes = new ArrayList();

			LinkedList<PETreeNode> children = system.GetChildren();
			for( LinkedListNode<PETreeNode> child = children.First; child != null; child = child.Next )
			{
				if( HasAbnormalNodes( child.Value ) )
				{
					FormatAsTextAbnormalDescriptionPENodes( child.Value, ref formattedNodes );

					// Arrange in the order they were found
					if( formattedNodes.Count > 0 )
					{
						nodeStrings.Add(
							child.Value.Name + " "
							+ CommaSeparatedList( formattedNodes, " and " ) );
					}
				}
				formattedNodes.Clear();
			}
		}

		// List the only abnormal description nodes within each symptom in a list per system -- inline
		private void FormatAsTextAbnormalDescriptionPENodes( PETreeNode symptom, ref ArrayList nodeStrings )
		{
			LinkedList<PETreeNode> nodeLinks = symptom.GetChildren();
			for( LinkedListNode<PETreeNode> nodeLink = nodeLinks.First; nodeLink != null; nodeLink = nodeLink.Next )
			{
				LinkedList<PETreeNode> children = nodeLink.Value.GetChildren();
				if( children != null && children.Count > 0 )
				{
					ArrayList formattedNodes = new ArrayList();
					for( LinkedListNode<PETreeNode> child = children.First; child != null; child = child.Next )
					{
						// Only findings that are both undeleted and abnormal are included. Here
						// the whole side group is bolded, not each item.
						if( !child.Value.IsDeleted && child.Value.Abnormal )
						{
							formattedNodes.Add( child.Value.Name );
						}
					}

					// Only add node if there are abnormal children
					if( formattedNodes.Count > 0 )
					{
						nodeStrings.Add(
							"<bold>"
							+ nodeLink.Value.Name
							+ CommaSeparatedList( formattedNodes, " and " )
							+ "</bold>" );
					}
				}
				else
				{
					if( !nodeLink.Value.IsDeleted && nodeLink.Value.Abnormal )
					{
						nodeStrings.Add(
							"<bold>"
							+ nodeLink.Value.Name
							+ "</bold>" );
					}
				}
			}
		}

		//
		// This is the a special format for the terse text PE report
		//
		private string FormatTersePESymptoms( ArrayList symptoms, string parentSystemName )
		{
			// Output starts and ends with a newline. Each symptom string goes on its own line
			// after tableSeparator, beneath the bold parent system name.
			StringBuilder node = new StringBuilder();

			// The leading newline separates this block from whatever text comes before it.
			node.Append( newlineInXml );
			node.Append( "<bold>" + parentSystemName + "</bold>" );

			foreach( string symptom in symptoms )
			{
				node.Append( newlineInXml );
				node.Append( tableSeparator );
				node.Append( symptom );
			}
			node.Append( newlineInXml );

			return node.ToString();
		}
		#endregion Private Methods
	}
}
