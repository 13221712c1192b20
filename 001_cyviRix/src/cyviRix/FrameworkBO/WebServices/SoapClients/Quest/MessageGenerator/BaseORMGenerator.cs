/*
 * Builds one XML order message for a visit by generating a segment document for each visit
 * procedure and merging them. GenerateMessage passes each procedure, with a 1-based set ID,
 * through a shared ORMSegmentGenerator. The first result becomes the base document, and each later
 * one goes to AppXMlOBRORCDG1, which copies its order-level segments onto the end of the base
 * root. A visit with no procedures yields an empty string.
 */
using cyviRix.Prm.BusinessObject;
using System;
using System.Xml;
using Neo.Core;

namespace cyviRix.FrameworkBO.WebServices.SoapClients.Quest.MessageGenerator
{
    public class BaseORMGenerator
    {
        public string GenerateMessage(Neo.Core.ObjectContext objectContext, Guid visitUid, string fieldMappingTable)
        {
            Visit oVisit = objectContext.GetLocalObject<Visit>(visitUid);
            String psGeneratedMessage = "";
            string missFields = "";
            // One generator instance is reused for every procedure, so its per-call fields are
            // reset before each call.
            ORMSegmentGenerator segmentGenerator = new ORMSegmentGenerator(objectContext);

            // Set IDs start at 1, and the value 1 also marks the first procedure, whose output
            // becomes the base document.
            int setID = 1;
            FetchSpecification<VisitProcedure> fVisitProcedure = new FetchSpecification<VisitProcedure>();
            // Only this visit's procedures are fetched.
            fVisitProcedure.Qualifier = Qualifier.Format("VisitUid = {0}", visitUid);
            IEntityObjectList<VisitProcedure> lVisitProcedures = objectContext.GetLocalObjects<VisitProcedure>(fVisitProcedure);
            foreach (VisitProcedure vst_prcdr in lVisitProcedures)
            {
                // Cleared so missingFields reflects only the current procedure before it is added
                // to missFields.
                segmentGenerator.missingFields = "";
                segmentGenerator.setID = setID;
                string psReturn = segmentGenerator.GenerateXMLSegments(oVisit.PatientUid, vst_prcdr.VisitProcedureUid, visitUid, fieldMappingTable, Guid.Empty);

                missFields = missFields + segmentGenerator.missingFields;
                // Example with three procedures: setID 1 stores the whole fragment, then setIDs 2
                // and 3 each append their ORC, OBR, NTE, DG1 and OBX segments after it, in
                // procedure order.
                if (setID > 1)
                {
                    psGeneratedMessage = AppXMlOBRORCDG1(psGeneratedMessage, psReturn);
                }
                else
                {
                    psGeneratedMessage = psReturn;
                }
                setID = setID + 1;
            }
            return psGeneratedMessage;

        }

        /// <summary>
        /// Returns preXml re-serialized with segments from xmlToApp appended to its root in this
        /// order: ORC, OBR, the last NTE only, then every DG1 and every OBX. Other children of
        /// xmlToApp's root are not copied. Note that xDoc holds xmlToApp and xDocToApp holds
        /// preXml.
        /// </summary>
        private string AppXMlOBRORCDG1(string preXml, string xmlToApp)
        {
            XmlDocument xDoc = new XmlDocument();
            XmlDocument xDocToApp = new XmlDocument();
            // Load xml to be appended
            xDoc.LoadXml(xmlToApp);
            XmlNode xRootToApp = xDoc.DocumentElement;
            XmlNode xNodeToApp = xDoc.DocumentElement.FirstChild;

            XmlNode xORC = xRootToApp.SelectSingleNode("ORC");
            XmlNode xOBR = xRootToApp.SelectSingleNode("OBR");
            XmlNodeList nNTE = xRootToApp.SelectNodes("NTE");
            XmlNodeList nDG1 = xRootToApp.SelectNodes("DG1");
            XmlNodeList xOBX = xRootToApp.SelectNodes("OBX");


            // Load base xml
            xDocToApp.LoadXml(preXml);
            XmlNode xRoot = xDocToApp.DocumentElement;
            XmlNode xNode = xDocToApp.DocumentElement.FirstChild;

            // Elements are recreated in the base document rather than moved, because a node from
            // another XmlDocument cannot be appended directly. xmlToApp must contain ORC and OBR,
            // or xORC or xOBR is null and this line or the OBR step throws.
            XmlElement ORC = xDocToApp.CreateElement(xORC.Name);
            ORC.SetAttribute("Type", "Segment");
            ORC.InnerXml = xORC.InnerXml;
            xRoot.AppendChild(ORC);

            XmlElement OBR = xDocToApp.CreateElement(xOBR.Name);
            OBR.SetAttribute("Type", "Segment");
            OBR.InnerXml = xOBR.InnerXml;
            xRoot.AppendChild(OBR);

            if (nNTE != null)
            {
                // Only the final NTE of the fragment is carried over, and earlier ones are
                // dropped.
                if (nNTE.Count >= 1)
                {
                    XmlElement NTE = xDocToApp.CreateElement(nNTE[nNTE.Count - 1].Name);
                    NTE.SetAttribute("Type", "Segment");
                    NTE.InnerXml = nNTE[nNTE.Count - 1].InnerXml;
                    xRoot.AppendChild(NTE);
                }
            }
            for (int xCnt = 0; xCnt < nDG1.Count; xCnt++)
            {
                XmlElement DG1 = xDocToApp.CreateElement(nDG1[xCnt].Name);
                DG1.SetAttribute("Type", "Segment");
                DG1.InnerXml = nDG1[xCnt].InnerXml;
                xRoot.AppendChild(DG1);
            }
            for (int xCnt = 0; xCnt < xOBX.Count; xCnt++)
            {
                XmlElement OBX = xDocToApp.CreateElement(xOBX[xCnt].Name);
                OBX.SetAttribute("Type", "Segment");
                OBX.InnerXml = xOBX[xCnt].InnerXml;
                xRoot.AppendChild(OBX);
            }

            string xTemp = xDocToApp.OuterXml;

            return xTemp;

        }
    }
}
