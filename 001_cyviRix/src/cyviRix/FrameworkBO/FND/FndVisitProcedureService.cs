/*
 * Serves a visit's order and procedure screen. It loads a visit's current orders and a patient's
 * outstanding orders from stored procedures that return XML, deserializes them into DTOs, and adds
 * to each current order its demographics, diagnosis links, vaccine data, templates and DPN trees.
 * The DPN code builds a node tree for each DPN group from its definition rows, overlays the
 * answers saved in a visit procedure's DpnXml, adds nodes that exist only in that XML, checks
 * required nodes and prepopulates find-control children. Each write operation changes entities in
 * the ObjectContext it is given and then calls SaveChanges on that context. SendOrders runs the
 * DPN order action before it hands the chosen procedures to PerformSendOrders.
 */
using AppService.Core.Models.FND.DST;
using AppService.Core.Models.FND.Favorite;
using AppService.Core.Models.FND.FndVisitProcedure;
using AppService.Core.Models.FND.History;
using AppService.Core.Models.FND.VisitCheckout;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.Lists;
using AppService.Core.Models.Providers;
using AppService.Core.Models.Security;
using AppService.Core.Models.Users.Settings;
using AppService.Core.Models.VisitProcedures;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.FNC;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Financials;
using Neo.Core;
using Neo.Database;
using Neo.Extensions;
using Neo.Framework;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// Holds no state beyond the four injected services, so every call works only on the
    /// ObjectContext the caller passes in and the caller owns that context's lifetime.
    /// </summary>
    public class FndVisitProcedureService : IFndVisitProcedureService
    {
        private readonly IVisitProcedureService _visitProcedureService;
        /// <summary>
        /// Supplies user-defined templates, the template side of the completion check, and
        /// procedure-note updates.
        /// </summary>
        private readonly IFndProcedureNoteService _procedureNoteService;
        /// <summary>
        /// Resolves a find-control service from a find-table string id when DPN nodes are
        /// prepopulated with search results.
        /// </summary>
        private readonly IFindControlServiceFactory _findControlServiceFactory;
        /// <summary>
        /// Runs the DPN order action that SendOrders requires before any order is sent.
        /// </summary>
        private readonly IFndDpnService _fndDpnService;

        public FndVisitProcedureService(IVisitProcedureService visitProcedureService,
            IFndProcedureNoteService procedureNoteService,
            IFindControlServiceFactory findControlServiceFactory,
            IFndDpnService fndDpnService
            )
        {
            _visitProcedureService = visitProcedureService;
            _procedureNoteService = procedureNoteService;
            _findControlServiceFactory = findControlServiceFactory;
            _fndDpnService = fndDpnService;
        }

        /// <summary>
        /// Turns a document whose root wraps a sequence of T elements into a List&lt;T&gt;.
        /// XmlSerializer for List&lt;T&gt; expects a root element named ArrayOf plus the type name
        /// by default, which is why both loaders wrap the stored-procedure output in such a root
        /// before calling this.
        /// </summary>
        private List<T> DeserializeParams<T>(XDocument doc)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<T>));
            System.Xml.XmlReader reader = doc.CreateReader();
            List<T> list = (List<T>)serializer.Deserialize(reader);
            reader.Close();
            return list;
        }

        private void MapToVisitProcedure(VisitProcedure visitProcedure, OrderServiceDetailDto orderServiceDetail)
        {
            visitProcedure.ProcedureModifier1Uid = orderServiceDetail.ProcedureModifier1Uid;
            visitProcedure.ProcedureModifier2Uid = orderServiceDetail.ProcedureModifier2Uid;
            visitProcedure.ProcedureModifier3Uid = orderServiceDetail.ProcedureModifier3Uid;
            visitProcedure.ProcedureModifier4Uid = orderServiceDetail.ProcedureModifier4Uid;
            visitProcedure.AddToHistoryGroupUid = orderServiceDetail.AddToHistoryGroupUid;
            visitProcedure.Unit = orderServiceDetail.Qty;
            visitProcedure.NegationReasonUid = orderServiceDetail.NegationReasonUid;
            // Notes come from the screen as HTML and are stored as plain text, the reverse of the
            // conversion applied when orders are loaded for display.
            visitProcedure.Notes = StringConverts.ConvertHtmlToText(orderServiceDetail.Notes);
            visitProcedure.AddToHistoryGroupUid = orderServiceDetail.AddToHistoryGroupUid;
        }

        /// <summary>
        /// Returns -1 when the visit diagnosis can't be loaded, so a missing diagnosis still yields
        /// a display order instead of an exception.
        /// </summary>
        private int GetVisiDiagnosisDisplayOrder(ObjectContext objectContext, Guid visitDiagnosisUid)
        {
            var visitDialagnosis = objectContext.GetObject<VisitDiagnosis>(visitDiagnosisUid);
            if (visitDialagnosis != null) return visitDialagnosis.DisplayOrder;
            return -1;
        }

        /// <summary>
        /// Returns an empty string when the visit diagnosis can't be loaded.
        /// </summary>
        private string GetVisiDiagnosisDescription(ObjectContext objectContext, Guid visitDiagnosisUid)
        {
            var visitDialagnosis = objectContext.GetObject<VisitDiagnosis>(visitDiagnosisUid);
            if (visitDialagnosis != null)  return visitDialagnosis.FullDescription;
            return string.Empty;
        }

        #region DPN

        /// <summary>
        /// An unknown visit or a visit without a patient yields an empty PatientInfo rather than
        /// null, so callers can always assign the result.
        /// </summary>
        private PatientInfo SetPatientInfo(ObjectContext objectContext, Guid visitUid)
        {
            PatientInfo patientInfo = new PatientInfo();
            Visit visit = objectContext.GetObject<Visit>(visitUid);

            if (visit != null)
            {
                if (visit.Patient != null)
                {
                    patientInfo.FullName = visit.Patient.Person.FullName;
                    patientInfo.Age = visit.Patient.Person.Age;
                    patientInfo.Gender = visit.Patient.Person.Gender.Name;
                    // Birthdate is nullable, and DOB keeps its default value when it has no value.
                    if (visit.Patient.Person.Birthdate != null)
                    {
                        patientInfo.DOB = (DateTime)visit.Patient.Person.Birthdate;
                    }
                }
            }
            

            return patientInfo;
        }
        
        /// <summary>
        /// The rule engine's error text is discarded; PerformSendOrders only uses the boolean,
        /// where true blocks sending.
        /// </summary>
        private bool FlagProceduresWithoutDiagnosisBeforeLabsCanBeSent(Visit visit)
        {
            string errorString = string.Empty;

            return ProcessReimbursementRulesServer.ProcessVisitProcedureDiagnosis(visit, out errorString);
        }

        /// <summary>
        /// Only the first PracticeSettings row is read; with no rows at all, the diagnosis
        /// requirement counts as off.
        /// </summary>
        private bool IsDxRequiredBeforeOrdersCanBeSent(ObjectContext oc)
        {
            PracticeSettingsFactory factory = new PracticeSettingsFactory(oc);
            IEntityObjectList<PracticeSettings> practiceSettingsList = factory.FindAllObjects();

            return practiceSettingsList.Count > 0 && practiceSettingsList[0].RequireDiagnosisBeforeOrdersCanBeSent;
        }

        /// <summary>
        /// Returns an empty string on success or a message when a precondition fails, and
        /// SendOrders treats any non-empty string as failure. Both checks run before any order is
        /// created, so a failed check leaves no orders behind. The diagnosis check runs only when
        /// the practice setting asks for it; the bill-code check always runs. Both checks look at
        /// the whole visit, not only at the procedures in vpList.
        /// </summary>
        private string PerformSendOrders(IChartAccessUtility cau, CurrentUserDto user, Visit visit, List<VisitProcedure> vpList)
        {
            bool orderCreated = false;
            string notHl7Procedures = String.Empty;
            string notLabProcedures = String.Empty;

            if (IsDxRequiredBeforeOrdersCanBeSent(visit.Context))
            {
                if (FlagProceduresWithoutDiagnosisBeforeLabsCanBeSent(visit))
                {
                    return "Required Procedure Diagnosis Missing";
                }
            }

            if (VisitProcedure.OrderInfo_FlagProceduresWithoutBillCode(visit, ref notHl7Procedures, ref notLabProcedures))
            {
                return "Required Laboratory Billing Code Missing";
            }

            if (vpList != null)
            {
                foreach (VisitProcedure vp in vpList)
                {
                    // Locks each procedure's OrderInfo, so the unsent check, order creation and
                    // message creation run as one step against other threads that lock the same
                    // object.
                    lock (vp.OrderInfo)
                    {
                        if (vp.OrderInfo_HasUnsentOrders)
                        {
                            // CreateOrder runs first because the order messages are built from the
                            // order it creates.
                            vp.CreateOrder();
                            VisitProcedureUtilServer.CreateOrderMessages(cau, user, vp);
                            // Records that at least one procedure had unsent orders, so the
                            // accession command below is queued once per call, however many orders
                            // were created.
                            if (!orderCreated) orderCreated = true;
                        }
                    }
                }

                // The accession stored procedure isn't run here; it is queued on the visit's
                // context together with the visit id, and nothing is queued when no procedure had
                // unsent orders.
                if (orderCreated)
                {
                    DataStoreCommand createAccessionCommand = new DataStoreCommand("hl7GenerateAccessions");
                    createAccessionCommand.CommandType = System.Data.CommandType.StoredProcedure;
                    createAccessionCommand.AddParameter("@VisitUid", visit.VisitUid);
                    visit.Context.DataStoreCommands.Add(createAccessionCommand);
                }
            }
            return "";
        }

        #endregion

        #region Immunizations

        /// <summary>
        /// A procedure counts as complete when the status of its first immunization history entry
        /// is Completed, Refused or Not Administered. An unknown procedure or one without history
        /// entries gives false.
        /// </summary>
        public bool GetImmunizationProcedureComplete(ObjectContext objectContext, Guid visitProcedureUid)
        {
            bool complete = false;
            VisitProcedure visitProcedure = objectContext.GetObject<VisitProcedure>(visitProcedureUid);
            if (visitProcedure != null)
            {
                if (visitProcedure.ImmunizationHistoryVisitProcedure.Count > 0)
                {
                    // Only entry 0 is checked, so the status of any later entry has no effect on
                    // the result.
                    complete = visitProcedure.ImmunizationHistoryVisitProcedure[0].ImmzCompletionUid == SystemGuid.ListImmzCompletion_Completed ||
                               visitProcedure.ImmunizationHistoryVisitProcedure[0].ImmzCompletionUid == SystemGuid.ListImmzCompletion_Refused ||
                               visitProcedure.ImmunizationHistoryVisitProcedure[0].ImmzCompletionUid == SystemGuid.ListImmzCompletion_NotAdministered;
                }
            }
            return complete;
        }

        /// <summary>
        /// Returns null when the visit procedure can't be found or its procedure has no
        /// vaccine-type link; otherwise it returns the vaccine type of the first link.
        /// </summary>
        public Guid? GetTypeofVaccineId(ObjectContext objectContext, Guid visitProcedureUid)
        {
            Guid? typeofVaccineUid;
            typeofVaccineUid = null;

            VisitProcedure visitProcedure = objectContext.GetObject<VisitProcedure>(visitProcedureUid);
            if (visitProcedure != null)
            {
                if (visitProcedure.Procedure.RelProcedureTypeofVaccineProcedure.Count > 0)
                {
                    typeofVaccineUid = visitProcedure.Procedure.RelProcedureTypeofVaccineProcedure[0].TypeofVaccineUid;
                }
            }
            return typeofVaccineUid;
        }

        #endregion

        #region DPN

        /// <summary>
        /// Loads the row with LoadRules.Current and returns a failure when it doesn't exist.
        /// </summary>
        public CommandResult<bool> SaveDPN(ObjectContext objectContext, Guid visitProcedureId, DPNDto dpn)
        {
            VisitProcedure visitProcedure = objectContext.GetObjectFromTable<VisitProcedure>(visitProcedureId, ObjectContext.LoadRules.Current);
            if (visitProcedure == null)
            {
                return CommandResult.Failure<bool>($"Failed to load VisitProcedure with VistProcedureUid = {visitProcedureId}");
            }

            // Choosing a different DPN group sets all four order-action flags to true; saving
            // again with the same group leaves the flags as they were.
            if (visitProcedure.DpnGroupUid != dpn.DpnGroupId)
            {
                visitProcedure.DpnOrderActionSaveFlag = true;
                visitProcedure.DpnOrderActionCompleteFlag = true;
                visitProcedure.DpnOrderActionSendFlag = true;
                visitProcedure.DpnOrderActionCloseFlag = true;
            }

            // The whole DTO is stored as XML; GetDPNs and TestDpnCompletion later read the node
            // selections back from this string.
            visitProcedure.DpnXml = dpn.ToXElement().ToString();
            visitProcedure.DpnGroupUid = dpn.DpnGroupId;
            // Saving a DPN clears the user-defined template fields, so afterwards the procedure
            // carries only the DPN.
            visitProcedure.UserDefinedTemplateUid = Guid.Empty;
            visitProcedure.UserDefinedProcedureNoteXml = null;
            visitProcedure.UserDefinedProcedureNoteText = null;
            objectContext.SaveChanges();
            // Relies on an implicit conversion from bool to CommandResult<bool>.
            return true;
        }

        /// <summary>
        /// Ordering variant: forResulting is fixed to false, so only the Ordering section of the
        /// user's settings and only the ordering DPN links are used. dto.Pk is the visit procedure
        /// id.
        /// </summary>
        public List<DPNDto> GetDPNs(ObjectContext objectContext, OrderServiceDetailDto dto, string dpnUserSettingXml, Guid userId, TokenType currentUserTokenType)
        {
            var forResulting = false;
            string preSelectedDpnGroupUid =
                GetPreSelectedDpnGroupUidFromUserSettings(dpnUserSettingXml, dto.ProcedureUid, forResulting);
            return GetDPNs(objectContext, dto.Pk, dto.ProcedureUid, preSelectedDpnGroupUid, forResulting, userId,
                currentUserTokenType);
        }

        /// <summary>
        /// Builds one DPN DTO for each group linked to the procedure in the requested mode
        /// (ordering or resulting). It returns null only when there are no such links and the visit
        /// procedure has no saved DpnXml.
        /// </summary>
        public List<DPNDto> GetDPNs(ObjectContext objectContext, Guid VisitProcedureUid, Guid ProcedureUid, string preSelectedDpnGroupUid, bool forResulting, Guid userId, TokenType currentUserTokenType)
        {
            XDocument dpnXmlDoc = null;
            VisitProcedure vp = objectContext.GetObject<VisitProcedure>(VisitProcedureUid);

            if (vp != null && !string.IsNullOrEmpty(vp.DpnXml))
            {
                dpnXmlDoc = XDocument.Parse(vp.DpnXml);
            }

            // Selects the procedure's links that name a DPN group and whose ForResultingProcedures
            // flag matches the requested mode.
            FetchSpecification fetchSpecification = new FetchSpecification(typeof(RelProcedureDpn));
            Neo.Core.Qualifiers.DynamicQualifier dynamicQualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            dynamicQualifier.AppendCondition("ProcedureUid", ProcedureUid);
            dynamicQualifier.AppendCondition("DpnGroupUid", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.IsNotNull, null);
            dynamicQualifier.AppendCondition("ForResultingProcedures", forResulting);
            fetchSpecification.Qualifier = dynamicQualifier.Qualifer;
            IEntityObjectList<RelProcedureDpn> list = objectContext.GetObjects<RelProcedureDpn>(fetchSpecification);

            // Example: no links and a visit procedure without DpnXml gives null. No links but
            // saved DpnXml goes on and can return a list holding just the saved group.
            if (!list.Any() && dpnXmlDoc == null)
            {
                return null;
            }

            List<DPNDto> dpnDtoList = new List<DPNDto>();

            foreach (RelProcedureDpn relProcedureDpn in list)
            {
                var dpnDto = GetDPN(objectContext, relProcedureDpn.DpnGroup, dpnXmlDoc, vp, preSelectedDpnGroupUid, userId, currentUserTokenType);
                dpnDtoList.Add(dpnDto);
            }

            // A group that is saved on the visit procedure but isn't among the fetched links is
            // loaded directly and appended, so its saved answers are still returned.
            if ((vp != null) && (vp.DpnGroupUid != Guid.Empty))
            {
                var dpnDto = dpnDtoList.Find(x => x.DpnGroupId == vp.DpnGroupUid);
                if (dpnDto == null)
                {
                    var dpnGroup = objectContext.GetObjectFromTable<ListDpnGroup>(vp.DpnGroupUid);
                    if (dpnGroup != null)
                    {
                        dpnDto = GetDPN(objectContext, dpnGroup, dpnXmlDoc, vp, preSelectedDpnGroupUid, userId, currentUserTokenType);
                        dpnDtoList.Add(dpnDto);
                    }
                }
            }

            return dpnDtoList;
        }

        /// <summary>
        /// Returns an empty string when nothing blocks the procedure, otherwise a message that ends
        /// in a period and a space. The checks run in order: a procedure that requires a DPN, has
        /// DPN links and has neither a DPN nor a template chosen fails first. Nothing chosen
        /// otherwise passes. A chosen DPN group is checked before a template, so a procedure with
        /// both set is judged by its DPN alone.
        /// </summary>
        public string CheckVisitProcedureDpnRequiredComplete(VisitProcedure vp, TokenType currentUserTokenType)
        {
            var objectContext = vp.Context;

            RelProcedureDpnFactory dbb = new RelProcedureDpnFactory(objectContext);
            // This lookup counts links of both modes, ordering and resulting, because it filters
            // on the procedure alone.
            IEntityObjectList<RelProcedureDpn> relProcedureDpnsForProcedure = dbb.Find("ProcedureUid = {0}", vp.ProcedureUid);

                // this DPN is required
                if ((relProcedureDpnsForProcedure.Count() > 0) && (vp.DpnGroupUid == Guid.Empty) && (vp.UserDefinedTemplateUid == Guid.Empty) && vp.Procedure.RequireDpn)
                {
                    return "DPN is required to be selected for procedure " + vp.Description + ". ";
                }
                // could not find one
                else if ((vp.DpnGroupUid == Guid.Empty) && (vp.UserDefinedTemplateUid == Guid.Empty))
                {
                    return "";
                }
                else if (vp.DpnGroupUid != Guid.Empty)
                {
                    return TestDpnCompletion(objectContext, vp, currentUserTokenType);
                }
                else
                {
                    return TestUDTCompletion(objectContext, vp);
                }
        }

        /// <summary>
        /// Has the procedure-note service build the procedure's template with its answers and
        /// reports failure when that template's RequiredComplete flag is false.
        /// </summary>
        public string TestUDTCompletion(ObjectContext objectContext, VisitProcedure vp)
        {
            UserDefinedTemplateDto udt = _procedureNoteService.GetUDT(objectContext, vp.UserDefinedTemplateUid, vp);

            if (!udt.RequiredComplete)
            {
                return "Required fields incomplete in DPN " + udt.Name + " for procedure " + vp.Description + ". ";
            }

            return "";
        }

        /// <summary>
        /// Rebuilds the saved DPN group through GetDPN and reports its RequiredComplete flag.
        /// Malformed DpnXml is swallowed and treated like no XML. The empty preselection and
        /// Guid.Empty user id mean no group is preselected from settings and find controls aren't
        /// prepopulated.
        /// </summary>
        public string TestDpnCompletion(ObjectContext objectContext, VisitProcedure vp, TokenType currentUserTokenType)
        {
            XDocument dpnXmlDoc = null;
            try
            {
                if (!string.IsNullOrEmpty(vp.DpnXml))
                {
                    dpnXmlDoc = XDocument.Parse(vp.DpnXml);
                }
            }
            catch (Exception)
            {

            }
            // A rootless document, not null, is passed on. GetDPN then runs CheckRequiredComplete
            // against it, and that check finds no saved nodes.
            if (dpnXmlDoc == null)
            {
                dpnXmlDoc = new XDocument();
            }

            // The procedure's own group is passed, so GetDPN takes the branch that calls
            // CheckRequiredComplete.
            var dpnDto = GetDPN(objectContext, vp.DpnGroup, dpnXmlDoc, vp,"",Guid.Empty, currentUserTokenType);
            if (!dpnDto.RequiredComplete)
            {
                return "Required fields incomplete in DPN " + dpnDto.Name + " for procedure " + vp.Description + ". ";
            }

            return "";
        }

        /// <summary>
        /// Null XML means nothing was answered, so the DTO is incomplete. Each required node is
        /// then checked in fetch order, and the first failure sets false and returns.
        /// </summary>
        public void CheckRequiredComplete(DPNDto dpnDto, IEntityObjectList<RelDpnGroupDpnNode> relDpnGroupDpnNodes, XDocument dpnXmlDoc)
        {
            if (dpnXmlDoc == null)
            {
                dpnDto.RequiredComplete = false;
                return;
            }
            
            foreach (RelDpnGroupDpnNode rdgdn in relDpnGroupDpnNodes)
            {
                // Nodes whose effective required flag is false are skipped entirely.
                if (rdgdn.EffectiveRequiredFlag)
                {
                    // A group node, or any node backed by a find table, needs at least one child
                    // element under its saved Node element, meaning at least one answer was picked
                    // beneath it.
                    if (!rdgdn.IsNodeLeaf || rdgdn.DpnNode.FindTableUid != Guid.Empty)
                    {
                        // translate upper-cases the stored attribute and the Guid text is
                        // upper-cased too, so the match ignores case. Guid.ToString gives
                        // lowercase, and the saved XML may hold either case.
                        var element = dpnXmlDoc.XPathSelectElement("//Node[translate(@RelDpnGroupDpnNodeUid, 'abcdef', 'ABCDEF')='"  + rdgdn.RelDpnGroupDpnNodeUid.ToString().ToUpper() + "']/*");

                        if (element == null)
                        {
                            dpnDto.RequiredComplete = false;
                            return;
                        }
                    }
                    else  // is leaf check for notes
                    {
                        // For a plain leaf, the check below applies only when the leaf's Node
                        // element is present in the XML.
                        var element = dpnXmlDoc.XPathSelectElement("//Node[translate(@RelDpnGroupDpnNodeUid, 'abcdef', 'ABCDEF')='" + "" + rdgdn.RelDpnGroupDpnNodeUid.ToString().ToUpper() + "']");

                        if (element != null)
                        {
                            // A missing name, an empty name or the placeholder "_" counts as
                            // unnamed, and then the leaf needs non-empty Notes to pass.
                            var name = element.Attribute("Name") == null ? "" : element.Attribute("Name").Value;
                            if (string.IsNullOrEmpty(name) || name == "_")
                            {
                                string notes = element.Attribute("Notes") == null ? "" : element.Attribute("Notes").Value;
                                if (string.IsNullOrEmpty(notes))
                                {
                                    dpnDto.RequiredComplete = false;
                                    return;
                                }
                            }
                        }
                    }
                }

                // Set after each node that passes; with an empty node list, the flag keeps
                // whatever value it had on entry.
                dpnDto.RequiredComplete = true;
            }
        }
        
        /// <summary>
        /// Builds the node tree for one DPN group. It fetches the group's node links, attaches each
        /// node to its parent and overlays saved selections when the XML belongs to this group. It
        /// then adds nodes that exist only in the XML, propagates selection upward, optionally
        /// prepopulates find controls, and sets the completion and preselection flags.
        /// </summary>
        protected DPNDto GetDPN(ObjectContext objectContext, ListDpnGroup dpnGroup, XDocument dpnXmlDoc, VisitProcedure vp, string preSelectedDpnGroupUid, Guid userId, TokenType currentUserTokenType)
        {
            // The outer AND group holds every condition. The age-group and gender filters are
            // nested OR groups that accept either the patient's value or Guid.Empty, so links with
            // no age group or gender apply to every patient.
            Neo.Core.Qualifiers.DynamicQualifier dynamicQualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            dynamicQualifier.BeginGroupCondition(Neo.Core.Qualifiers.DynamicQualifier.ConjunctorType.AND);

            if (vp != null)
            {
                // Example: a patient with gender G fetches links whose GenderUid is G or empty. A
                // patient with an empty gender adds no gender filter, so links of any gender are
                // fetched.
                if (vp.Visit.Patient.Person.AgeGroup != Guid.Empty)
                {
                    dynamicQualifier.BeginGroupCondition(Neo.Core.Qualifiers.DynamicQualifier.ConjunctorType.OR);

                    dynamicQualifier.AppendCondition("AgeGroupUid", vp.Visit.Patient.Person.AgeGroup);
                    dynamicQualifier.AppendCondition("AgeGroupUid", Guid.Empty);

                    dynamicQualifier.EndGroupCondition();
                }
                if (vp.Visit.Patient.Person.GenderUid != Guid.Empty)
                {
                    dynamicQualifier.BeginGroupCondition(Neo.Core.Qualifiers.DynamicQualifier.ConjunctorType.OR);

                    dynamicQualifier.AppendCondition("GenderUid", vp.Visit.Patient.Person.GenderUid);
                    dynamicQualifier.AppendCondition("GenderUid", Guid.Empty);

                    dynamicQualifier.EndGroupCondition();
                }
            }

            // Hidden or inactive node links are never part of the tree.
            dynamicQualifier.AppendCondition("BusinessObject.Hide", false);
            dynamicQualifier.AppendCondition("BusinessObject.Inactive", false);

            dynamicQualifier.AppendCondition("DpnGroupUid", dpnGroup.DpnGroupUid);
            dynamicQualifier.EndGroupCondition();

            FetchSpecification fetchSpecification = new FetchSpecification(typeof(RelDpnGroupDpnNode));
            fetchSpecification.Qualifier = dynamicQualifier.Qualifer;
            // Sorting by NodeLevel first means every level n-1 node is already in its list when a
            // level n node looks for its parent below. Within a level, display order and then name
            // set the sibling order.
            fetchSpecification.SortOrderings = new Neo.Core.PropertyComparer[]
                {
                    new Neo.Core.PropertyComparer("NodeLevel", Neo.Core.SortDirection.ASC),
                    new Neo.Core.PropertyComparer("BusinessObject.EffectiveDisplayOrder", Neo.Core.SortDirection.ASC),
                    new Neo.Core.PropertyComparer("BusinessObject.EffectiveName", Neo.Core.SortDirection.ASC)
                };
            fetchSpecification.Spans = new string[] { "ListDpnNode" };

            IEntityObjectList<RelDpnGroupDpnNode> list = objectContext.GetObjects<RelDpnGroupDpnNode>(fetchSpecification);

            DPNDto dpnDto = new DPNDto();

            dpnDto.DpnGroupId = dpnGroup.DpnGroupUid;

            if (dpnGroup != null)
            {
                dpnDto.MaxNodeLevel = dpnGroup.MaxNodeLevel;
                dpnDto.Name = dpnGroup.Name;
                dpnDto.Node0Description = dpnGroup.Node0Description;
                dpnDto.Node1Description = dpnGroup.Node1Description;
                dpnDto.Node2Description = dpnGroup.Node2Description;
                dpnDto.Node3Description = dpnGroup.Node3Description;
                dpnDto.Node4Description = dpnGroup.Node4Description;
                dpnDto.Notes = dpnGroup.Notes;
            }
            dpnDto.RelDpnGroupDpnNodeList = new List<RelDpnGroupDpnNodeDto>();
            var level = 0;
            // These per-level lists let a node find its parent among the previous level without
            // walking the tree. Only levels 0 to 4 have a branch below, so rows deeper than level
            // 4 aren't attached.
            List<RelDpnGroupDpnNodeDto> level1List = new List<RelDpnGroupDpnNodeDto>();
            List<RelDpnGroupDpnNodeDto> level2List = new List<RelDpnGroupDpnNodeDto>();
            List<RelDpnGroupDpnNodeDto> level3List = new List<RelDpnGroupDpnNodeDto>();
            List<RelDpnGroupDpnNodeDto> level4List = new List<RelDpnGroupDpnNodeDto>();

            foreach (RelDpnGroupDpnNode rdgdn in list)
            {
                RelDpnGroupDpnNodeDto relDpnGroupDpnNodeDto = new RelDpnGroupDpnNodeDto();
                relDpnGroupDpnNodeDto.NodeLevel = rdgdn.NodeLevel;
                relDpnGroupDpnNodeDto.RelDpnGroupDpnNodeId = rdgdn.RelDpnGroupDpnNodeUid;
                relDpnGroupDpnNodeDto.DisplayOrder = rdgdn.EffectiveDisplayOrder;
                relDpnGroupDpnNodeDto.PreSelected = rdgdn.EffectivePreSelected;
                relDpnGroupDpnNodeDto.Default = rdgdn.EffectiveDefaultFlag;
                relDpnGroupDpnNodeDto.IsMultiSelect = rdgdn.IsMultiSelect;
                relDpnGroupDpnNodeDto.Required = rdgdn.EffectiveRequiredFlag;
                relDpnGroupDpnNodeDto.IsNodeLeaf = rdgdn.IsNodeLeaf;
                if (rdgdn.DpnNode != null)
                {
                    relDpnGroupDpnNodeDto.DpnNode = new DpnNodeDto();
                    relDpnGroupDpnNodeDto.DpnNode.DpnNodeId = rdgdn.DpnNode.DpnNodeUid;
                    relDpnGroupDpnNodeDto.DpnNode.ExternalId = rdgdn.DpnNode.ExternalID;
                    relDpnGroupDpnNodeDto.DpnNode.Name = rdgdn.EffectiveName;
                    relDpnGroupDpnNodeDto.DpnNode.FindTableId = rdgdn.DpnNode.FindTableUid;
                    // Each node with a find table triggers its own lookup for the table's string
                    // id.
                    relDpnGroupDpnNodeDto.DpnNode.FindTableStringId = GetFindTableStringId(objectContext, rdgdn.DpnNode.FindTableUid);
                    relDpnGroupDpnNodeDto.DpnNode.FindId = rdgdn.DpnNode.FindUid;
                    relDpnGroupDpnNodeDto.DpnNode.NaturalLanguage = rdgdn.EffectiveNaturalLanguage;
                    relDpnGroupDpnNodeDto.DpnNode.Conjunctor = rdgdn.EffectiveConjunctor;
                    relDpnGroupDpnNodeDto.DpnNode.ExcludeFromReport = rdgdn.DpnNode.ExcludeFromReport;

                }
                
                if (dpnXmlDoc != null)
                {
                    // Saved answers are applied only to the group stored on the visit procedure.
                    // Every other group in a GetDPNs list is built without selections from the
                    // XML.
                    if ((vp != null) && (vp.DpnGroupUid == dpnGroup.DpnGroupUid))
                    {
                        // Saved Node elements are matched to the row by RelDpnGroupDpnNodeUid,
                        // with both sides lower-cased.
                        var list1 = dpnXmlDoc.Descendants("Node").Where(x => x.Attribute("RelDpnGroupDpnNodeUid") != null && x.Attribute("RelDpnGroupDpnNodeUid").Value.ToLower() == rdgdn.RelDpnGroupDpnNodeUid.ToString().ToLower());
                        if (list1.Any())
                        {
                            relDpnGroupDpnNodeDto.Selected = true;
                            relDpnGroupDpnNodeDto.Notes = list1.First().Attribute("Notes")?.Value;

                            // Uses the saved Name when it is non-empty, and otherwise the node's
                            // current effective name.
                            relDpnGroupDpnNodeDto.DpnNode.SelectedName = !string.IsNullOrEmpty(list1.First().Attribute("Name")?.Value) ? list1.First().Attribute("Name").Value : relDpnGroupDpnNodeDto.DpnNode.Name;
                        }
                    }
                }

                // Only nodes above the group's deepest level get a child list. Nodes at
                // MaxNodeLevel keep null, and WalkNode or AddFindPrepopulateList creates the list
                // when they later need to add children.
                if (rdgdn.NodeLevel < dpnDto.MaxNodeLevel)
                {
                    relDpnGroupDpnNodeDto.RelDpnGroupDpnNodeChildList = new List<RelDpnGroupDpnNodeDto>();
                }

                if (rdgdn.NodeLevel == 0)
                {
                    dpnDto.RelDpnGroupDpnNodeList.Add(relDpnGroupDpnNodeDto);
                }
                else if (rdgdn.NodeLevel == 1)
                {
                    // A node whose parent isn't in the previous level's list, for example because
                    // the parent was filtered out by age group or gender, is dropped along with
                    // its whole subtree.
                    var list2 = dpnDto.RelDpnGroupDpnNodeList.Where(x => x.RelDpnGroupDpnNodeId == rdgdn.ParentRelDpnGroupDpnNodeUid);
                    if (list2.Any())
                    {
                        list2.First().RelDpnGroupDpnNodeChildList.Add(relDpnGroupDpnNodeDto);
                        level1List.Add(relDpnGroupDpnNodeDto);
                    }
                }
                else if (rdgdn.NodeLevel == 2)
                {
                    var list2 = level1List.Where(x => x.RelDpnGroupDpnNodeId == rdgdn.ParentRelDpnGroupDpnNodeUid);
                    if (list2.Any())
                    {
                        list2.First().RelDpnGroupDpnNodeChildList.Add(relDpnGroupDpnNodeDto);
                        level2List.Add(relDpnGroupDpnNodeDto);
                    }
                }
                else if (rdgdn.NodeLevel == 3)
                {
                    var list2 = level2List.Where(x => x.RelDpnGroupDpnNodeId == rdgdn.ParentRelDpnGroupDpnNodeUid);
                    if (list2.Any())
                    {
                        list2.First().RelDpnGroupDpnNodeChildList.Add(relDpnGroupDpnNodeDto);
                        level3List.Add(relDpnGroupDpnNodeDto);
                    }
                }
                else if (rdgdn.NodeLevel == 4)
                {
                    var list2 = level3List.Where(x => x.RelDpnGroupDpnNodeId == rdgdn.ParentRelDpnGroupDpnNodeUid);
                    if (list2.Any())
                    {
                        list2.First().RelDpnGroupDpnNodeChildList.Add(relDpnGroupDpnNodeDto);
                        level4List.Add(relDpnGroupDpnNodeDto);
                    }
                }
            }



            // level stays 0 unless the saved XML belongs to this group, so the heading fill-in
            // below runs only for the procedure's own DPN.
            level = 0;
            if ((dpnXmlDoc != null) && (vp != null) && (vp.DpnGroupUid == dpnGroup.DpnGroupUid))
            {
                level = WalkDpnXml(objectContext, dpnXmlDoc, dpnDto); // update the indent levels and add missing groups

                // When the saved XML is deeper than the group's definition, the missing level
                // headings are filled in. The switch enters at the deepest level and falls through
                // with goto down to level 1. Each empty heading is taken from the XML root's
                // matching attribute, or else gets the placeholder text.
                if (level > dpnDto.MaxNodeLevel)
                {
                    string missingGroupName = "No Description Available";
                    // Example: MaxNodeLevel 2 and XML depth 4 enter case 4 and then pass through
                    // 3, 2 and 1, changing only empty headings, and MaxNodeLevel becomes 4. A
                    // depth above 4 matches no case, so only MaxNodeLevel changes.
                    switch (level)
                    {
                        case 4:
                            if (string.IsNullOrEmpty(dpnDto.Node4Description))
                            {
                                dpnDto.Node4Description = dpnXmlDoc.Root?.Attribute("Node4Description")?.Value;
                                if (string.IsNullOrEmpty(dpnDto.Node4Description))
                                {
                                    dpnDto.Node4Description = missingGroupName;
                                }
                            }
                            goto case 3;
                        case 3:
                            if (string.IsNullOrEmpty(dpnDto.Node3Description))
                            {
                                dpnDto.Node3Description = dpnXmlDoc.Root?.Attribute("Node3Description")?.Value;
                                if (string.IsNullOrEmpty(dpnDto.Node3Description))
                                {
                                    dpnDto.Node3Description = missingGroupName;
                                }
                            }
                            goto case 2;
                        case 2:
                            if (string.IsNullOrEmpty(dpnDto.Node2Description))
                            {
                                dpnDto.Node2Description = dpnXmlDoc.Root?.Attribute("Node2Description")?.Value;
                                if (string.IsNullOrEmpty(dpnDto.Node2Description))
                                {
                                    dpnDto.Node2Description = missingGroupName;
                                }
                            }
                            goto case 1;
                        case 1:
                            if (string.IsNullOrEmpty(dpnDto.Node1Description))
                            {
                                dpnDto.Node1Description = dpnXmlDoc.Root?.Attribute("Node1Description")?.Value;
                                if (string.IsNullOrEmpty(dpnDto.Node1Description))
                                {
                                    dpnDto.Node1Description = missingGroupName;
                                }
                            }
                            break;
                    }

                    dpnDto.MaxNodeLevel = level;
                }
            }
            

            // iterate the parents and set selected if a child is selected. This is only applicable where a visit precedure with a dpn has been created or
            // if the preselected dpn is set by the user
            SetSelectedInList(level3List);
            // The order is bottom-up, so each pass sees the marks already set one level below
            // before it updates the level above.
            SetSelectedInList(level2List);
            SetSelectedInList(level1List);
            SetSelectedInList(dpnDto.RelDpnGroupDpnNodeList);

            // without a userId the find controls are not populated
            if (userId != Guid.Empty)
            {
                // Only the root list is passed because PopulateFindControls recurses into child
                // lists itself.
                PopulateFindControls(objectContext, dpnDto.RelDpnGroupDpnNodeList, userId, currentUserTokenType);
            }

            // Any non-null XML, even XML that belongs to another group, marks this DTO answered
            // and complete. For the procedure's own group, CheckRequiredComplete may then
            // overwrite the completion flag.
            dpnDto.RequiredComplete = false;
            if (dpnXmlDoc != null)
            {
                dpnDto.isAnswered = true;
                dpnDto.RequiredComplete = true;
            }

            // The procedure's own group is always shown as preselected and not new, and its
            // required nodes are checked against the saved XML.
            if ((vp != null) && (vp.DpnGroupUid == dpnGroup.DpnGroupUid))
            {
                if (dpnXmlDoc != null)
                {
                    dpnDto.isAnswered = true;
                }
                dpnDto.isPreSelected = true;
                dpnDto.isNew = false;

                CheckRequiredComplete(dpnDto, list, dpnXmlDoc);
            }
            // if this we are creating a new VP (not preexisting) look for a preSelectedDpnGroupUid
            else if ((vp == null) || (vp.DpnGroupUid == Guid.Empty))
            {
                // A new procedure, or one without a DPN yet, preselects the group named in the
                // user's settings. new Guid throws FormatException when that setting isn't a valid
                // Guid.
                if (!string.IsNullOrEmpty(preSelectedDpnGroupUid) && dpnGroup.DpnGroupUid == new Guid(preSelectedDpnGroupUid))
                {
                    dpnDto.isPreSelected = true;
                }
            }

            // For any group other than the procedure's saved one, selection is reset to the
            // configured defaults, then propagated upward again. This replaces the marks set by
            // the earlier propagation passes.
            if ((vp == null) || (vp.DpnGroupUid != dpnDto.DpnGroupId)) // virgin or not defined new DPN
            {
                // Only nodes that are both preselected and leaves start selected. Example: a
                // preselected group node stays unselected until one of its leaves is selected.
                level4List.ForEach(x => x.Selected = x.PreSelected && x.IsNodeLeaf);
                level3List.ForEach(x => x.Selected = x.PreSelected && x.IsNodeLeaf);
                level2List.ForEach(x => x.Selected = x.PreSelected && x.IsNodeLeaf);
                level1List.ForEach(x => x.Selected = x.PreSelected && x.IsNodeLeaf);
                dpnDto.RelDpnGroupDpnNodeList.ForEach(x => x.Selected = x.PreSelected && x.IsNodeLeaf);

                SetSelectedInList(level3List);
                SetSelectedInList(level2List);
                SetSelectedInList(level1List);
                SetSelectedInList(dpnDto.RelDpnGroupDpnNodeList);
            }

            return dpnDto;
        }

        /// <summary>
        /// Recursively walks the tree to prepopulate find-table nodes. A null list ends that branch
        /// of the recursion.
        /// </summary>
        public void PopulateFindControls(ObjectContext objectContext, List<RelDpnGroupDpnNodeDto> nodeList, Guid userId, TokenType currentUserTokenType)
        {
            if (nodeList == null)
            {
                return;
            }

            foreach (var node in nodeList)
            {
                // Nodes that already stand for a find result (non-empty FindId) are skipped
                // together with their subtrees.
                if (node.DpnNode.FindId == Guid.Empty)
                {
                    if ((node.DpnNode.FindTableId != Guid.Empty) && (node.DpnNode.FindId == Guid.Empty))
                    {
                        // A find-table node becomes a non-leaf because its search results are
                        // attached beneath it as children.
                        node.IsNodeLeaf = false;
                        AddFindPrepopulateList(objectContext, node, userId, currentUserTokenType);
                    }

                    // Recursion then continues into the child list, including children just added.
                    // Those children carry FindIds, so the walk goes no deeper through them.
                    PopulateFindControls(objectContext, node.RelDpnGroupDpnNodeChildList, userId, currentUserTokenType);

                }
            }
        }

        /// <summary>
        /// Returns null for an empty id, and also when neither a behavior nor a table is found. A
        /// find-control behavior bound to the table takes precedence over the table's own Id. Each
        /// call queries the context again.
        /// </summary>
        public string GetFindTableStringId(ObjectContext objectContext, Guid findTableId)
        {
            if (findTableId == Guid.Empty)
            {
                return null;
            }

            string findTableStringId = null;
            
            ListFindControlBehavior findControlBehavior = new ListFindControlBehaviorFactory(objectContext).FindFirst("FindTableUid = {0}", findTableId);

            if (findControlBehavior != null)
            {
                findTableStringId = findControlBehavior.Id;
            }
            else
            {
                ListFindTable findTable = objectContext.GetObjectFromTable<ListFindTable>(findTableId);
                if (findTable != null)
                {
                    findTableStringId = findTable.Id;
                }
            }

            return findTableStringId;
        }

        /// <summary>
        /// PrepopulateOverride starts at NONE and is replaced, together with MaxRowsOverride, only
        /// when the find table exists. A missing table leaves MaxRowsOverride untouched.
        /// </summary>
        public void GetFindControlPrepopulateTypeAndMaxRows(ObjectContext objectContext, Guid findTableId, FindControlSearchDto searchDto)
        {
            searchDto.PrepopulateOverride = ListFindControlBehavior.Prepopulates.NONE;

            ListFindTable findTable = objectContext.GetObjectFromTable<ListFindTable>(findTableId);
            if (findTable != null)
            {
                searchDto.PrepopulateOverride = findTable.Prepopulate;
                searchDto.MaxRowsOverride = findTable.MaxRows;
            }
        }

        /// <summary>
        /// Adds one leaf child for each prepopulated search result that isn't already a child. It
        /// stops silently when there is no string id, no service, a NONE prepopulate type or a
        /// failed search.
        /// </summary>
        public void AddFindPrepopulateList(ObjectContext objectContext, RelDpnGroupDpnNodeDto node, Guid userId, TokenType currentUserTokenType)
        {
            string findTableStringId = GetFindTableStringId(objectContext, node.DpnNode.FindTableId);
            
            if (string.IsNullOrEmpty(findTableStringId))
            {
                return;
            }

            IFindControlService findControlService;
            string message;

            // The service's message is discarded, and the node simply gets no prepopulated
            // children.
            if (!_findControlServiceFactory.TryGet(objectContext, findTableStringId, currentUserTokenType, out findControlService, out message))
            {
                return;
            }

            FindControlSearchDto searchDto = new FindControlSearchDto();
            searchDto.Prepopulate = true;
            GetFindControlPrepopulateTypeAndMaxRows(objectContext, node.DpnNode.FindTableId, searchDto);
            // NONE means the table doesn't prepopulate, so the search isn't run.
            if (searchDto.PrepopulateOverride == ListFindControlBehavior.Prepopulates.NONE)
            {
                return;
            }

            var result = findControlService.GetSearchEntityObjects(objectContext, userId, searchDto, out FindControlColumnsConfigDto columnsConfig);

            if (!result.IsSuccess)
            {
                return;
            }

            int displayOrder = 0;
            // The child list is created only when there are results, so an empty search never adds
            // an empty list.
            if (node.RelDpnGroupDpnNodeChildList == null && result.Result.Count > 0)
            {
                node.RelDpnGroupDpnNodeChildList = new List<RelDpnGroupDpnNodeDto>();
            }

            // New children are numbered after the largest existing DisplayOrder. Example: existing
            // orders 1 and 3 give new children 4, 5 and so on; with no children, numbering starts
            // at 0.
            if (node.RelDpnGroupDpnNodeChildList != null && node.RelDpnGroupDpnNodeChildList.Count() > 0)
            {
                displayOrder = node.RelDpnGroupDpnNodeChildList.Max(x => x.DisplayOrder) + 1;
            }
            

            foreach (IEntityObject mulit in result.Result)
            {
                // The entity's display text and key are read from the property names given by the
                // column configuration that the search returned.
                var findViewText = mulit.GetProperty<string>(columnsConfig.PrimaryDisplayName);
                var uid = mulit.GetProperty<Guid>(columnsConfig.PrimaryKey);

                // Matching by FindId prevents adding a result twice when the node already has a
                // child for that entity.
                var findNode = node.RelDpnGroupDpnNodeChildList.Find(x => x.DpnNode.FindId == uid);

                if (findNode == null)
                {
                    findNode = new RelDpnGroupDpnNodeDto();

                    findNode.DpnNode = new DpnNodeDto();
                    // Empty DpnNodeId and RelDpnGroupDpnNodeId values mark the node as coming from
                    // a search, not from a definition row.
                    findNode.DpnNode.DpnNodeId = Guid.Empty;

                    findNode.DisplayOrder = displayOrder;
                    displayOrder ++;
                    findNode.IsNodeLeaf = true;
                    // Results sit one level below the find-table node they hang from.
                    findNode.NodeLevel = node.NodeLevel + 1;
                    findNode.RelDpnGroupDpnNodeId = Guid.Empty;
                    findNode.DpnNode.ExternalId = findViewText;
                    findNode.DpnNode.Name = findViewText;
                    findNode.DpnNode.ParentRelDpnGroupDpnNodeId = node.RelDpnGroupDpnNodeId;
                    findNode.DpnNode.FindTableId = node.DpnNode.FindTableId;
                    findNode.DpnNode.FindTableStringId = findTableStringId;
                    findNode.DpnNode.FindId = uid;

                    node.RelDpnGroupDpnNodeChildList.Add(findNode);
                    
                }
            }
        }

        /// <summary>
        /// Returns the greatest NodeLevel found while walking the saved XML, or 0 for a document
        /// without a root. WalkNode adds any XML nodes that are missing from the DTO tree along the
        /// way.
        /// </summary>
        protected int WalkDpnXml(ObjectContext objectContext, XDocument dpnXml, DPNDto dpnDto)
        {
            int depth = 0;
            // This will update the "Level" values of the loaded dpnDto if the xml
            // indent levels are greater. It will also add missing level 0-3
            // groups to the dpnDto.

            // Level is being stored as an attribute in the XML. We need this to track the indent which the user
            // may have manipulated.
            // Normal nodes store their Level as a node.Level parameter.

            if (dpnXml.Root == null)
            {
                return 0;
            }

            // A temporary root stands in for the parent of the top-level nodes.
            RelDpnGroupDpnNodeDto rootNode = new RelDpnGroupDpnNodeDto();
            // The temporary root shares the same list instance as dpnDto, so top-level nodes that
            // WalkNode adds land directly in the DTO.
            rootNode.RelDpnGroupDpnNodeChildList = dpnDto.RelDpnGroupDpnNodeList;
            rootNode.DpnNode = new DpnNodeDto();
            // Level -1 makes a top-level XML element without a Level attribute become level 0.
            rootNode.NodeLevel = -1;

            foreach (XElement node in dpnXml.Root.Elements())
            {
                var retDepth = WalkNode(objectContext, node, rootNode);
                if (retDepth > depth)
                {
                    depth = retDepth;
                }
            }

            return depth;
        }

        /// <summary>
        /// Matches one XML element to an existing child of the parent, or creates a new selected
        /// child from the element's attributes. It then recurses with that node as parent and
        /// returns the deepest NodeLevel in this subtree. Nodes that already exist are never
        /// changed here.
        /// </summary>
        protected int WalkNode(ObjectContext objectContext, XElement xnode, RelDpnGroupDpnNodeDto parentRelDtoNode)
        {
            int depth = 0; 

            RelDpnGroupDpnNodeDto relDtoNewNode = null;

            // An element without this attribute is keyed as Guid.Empty.
            string strrelDpnGroupDpnNodeUid = xnode.Attribute("RelDpnGroupDpnNodeUid")?.Value;

            Guid myRelUid = Guid.Empty;
            if (!string.IsNullOrEmpty(strrelDpnGroupDpnNodeUid))
            {
                myRelUid = new Guid(strrelDpnGroupDpnNodeUid);
            }

            // Parents that were leaves in the definition, or came from XML, get a child list on
            // demand.
            if (parentRelDtoNode.RelDpnGroupDpnNodeChildList == null)
            {
                parentRelDtoNode.RelDpnGroupDpnNodeChildList = new List<RelDpnGroupDpnNodeDto>();
            }

            if (parentRelDtoNode.RelDpnGroupDpnNodeChildList != null)
            {
                relDtoNewNode = parentRelDtoNode.RelDpnGroupDpnNodeChildList.Find(x => x.RelDpnGroupDpnNodeId == myRelUid);
            }

            if (relDtoNewNode == null) // does not exist in list add to list
            {
                relDtoNewNode = new RelDpnGroupDpnNodeDto();
                parentRelDtoNode.RelDpnGroupDpnNodeChildList.Add(relDtoNewNode);

                relDtoNewNode.DpnNode = new DpnNodeDto();
                // Nodes that exist only in the XML were saved as answers, so they come back
                // selected.
                relDtoNewNode.Selected = true;
                relDtoNewNode.DpnNode.DpnNodeId = Guid.Empty;
                // Every node added from the XML gets display order 999.
                relDtoNewNode.DisplayOrder = 999;
                // An element with no child elements becomes a leaf; one with children becomes a
                // multi-select group.
                if (xnode.Elements().Count() <= 0)
                {
                    // Leaf
                    relDtoNewNode.IsNodeLeaf = true;
                }
                else
                {
                    relDtoNewNode.IsMultiSelect = true;
                }

                // Example: Level="3" gives NodeLevel 3, and without the attribute a child of a
                // level-1 node gets 2. A non-numeric Level makes int.Parse throw FormatException.
                relDtoNewNode.NodeLevel =
                    xnode.Attribute("Level") != null
                        ? int.Parse(xnode.Attribute("Level").Value)
                        : parentRelDtoNode.NodeLevel + 1;

                relDtoNewNode.Notes = xnode.Attribute("Notes")?.Value;
                relDtoNewNode.RelDpnGroupDpnNodeId = myRelUid;
                relDtoNewNode.DpnNode.ExternalId = xnode.Attribute("Id")?.Value;
                relDtoNewNode.DpnNode.Name = xnode.Attribute("Name")?.Value;
                relDtoNewNode.DpnNode.SelectedName = xnode.Attribute("Name")?.Value;
                relDtoNewNode.DpnNode.NaturalLanguage = xnode.Attribute("NaturalLanguage")?.Value;
                relDtoNewNode.DpnNode.Conjunctor = xnode.Attribute("Conjunctor")?.Value;

                // Convert.ToBoolean accepts only true or false, in any case, and throws
                // FormatException for other text.
                if (xnode.Attribute("ExcludeFromReport") != null &&
                    Convert.ToBoolean(xnode.Attribute("ExcludeFromReport").Value))
                {
                    relDtoNewNode.DpnNode.ExcludeFromReport = true;
                }

                // Missing or empty Uid attributes map to Guid.Empty, while non-empty text that
                // isn't a Guid throws FormatException.
                relDtoNewNode.DpnNode.FindTableId = string.IsNullOrEmpty(xnode.Attribute("FindTableUid")?.Value)
                    ? Guid.Empty
                    : new Guid(xnode.Attribute("FindTableUid")?.Value);
                //use parent FindTableId if it was populated
                relDtoNewNode.DpnNode.FindTableStringId =
                    !string.IsNullOrEmpty(parentRelDtoNode.DpnNode.FindTableStringId)
                        ? parentRelDtoNode.DpnNode.FindTableStringId
                        : GetFindTableStringId(objectContext, relDtoNewNode.DpnNode.FindTableId);

                relDtoNewNode.DpnNode.FindId = string.IsNullOrEmpty(xnode.Attribute("FindUid")?.Value)
                    ? Guid.Empty
                    : new Guid(xnode.Attribute("FindUid")?.Value);
                relDtoNewNode.DpnNode.ParentRelDpnGroupDpnNodeId =
                    string.IsNullOrEmpty(xnode.Attribute("ParentRelDpnGroupDpnNodeUid")?.Value)
                        ? Guid.Empty
                        : new Guid(xnode.Attribute("ParentRelDpnGroupDpnNodeUid")?.Value);

                relDtoNewNode.DpnNode.FindTableStringId = GetFindTableStringId(objectContext, relDtoNewNode.DpnNode.FindTableId);
            }

            foreach (XElement child in xnode.Elements())
            {
                var retDepth = WalkNode(objectContext, child, relDtoNewNode);
                if (retDepth > depth)
                {
                    depth = retDepth;
                }
            }

            // The node's own level also counts, so a childless element at level 3 returns 3.
            return Math.Max(depth, relDtoNewNode.NodeLevel);
        }

        /// <summary>
        /// Only ever sets Selected to true and never clears it, so earlier selections survive.
        /// </summary>
        protected  void SetSelectedInList(List<RelDpnGroupDpnNodeDto> list) 
        {
            foreach (var item in list)
            {
                if (item.HasSelected())
                {
                    item.Selected = true;
                }
            }
        }

        /// <summary>
        /// Looks up the Procedure element under the Ordering or Resulting section of the user's
        /// settings and returns its PreSelectedDpnGroupUid. Empty settings, an empty procedure id,
        /// a missing section or a missing procedure entry all give null. Malformed settings XML
        /// makes XDocument.Parse throw.
        /// </summary>
        public string GetPreSelectedDpnGroupUidFromUserSettings(string dpnUserSettingXml, Guid ProcedureUid, bool forResulting)
        {
            string retStr = null;
            if (string.IsNullOrEmpty(dpnUserSettingXml) || ProcedureUid == Guid.Empty)
            {
                return retStr;
            }

            string selectionGroup = forResulting ? "Resulting" : "Ordering";
            XDocument dynamicProcedureNoteXml = !string.IsNullOrEmpty(dpnUserSettingXml) ? XDocument.Parse(dpnUserSettingXml) : new XDocument();
            XElement proceduresElement = dynamicProcedureNoteXml.Root.Element(selectionGroup);
            // The comparison is an exact string match against Guid.ToString, which is lowercase
            // and without braces, so a value saved in another format doesn't match.
            var procedureElement = proceduresElement?.Elements("Procedure").FirstOrDefault(p => p?.Attribute("ProcedureUid")?.Value == ProcedureUid.ToString());
            if (procedureElement != null)
            {
                retStr = procedureElement.Attribute("PreSelectedDpnGroupUid")?.Value;
            }

            return retStr;
        }
        #endregion

        #region VisitProcedureDXAssociationDto

        /// <summary>
        /// Lists the procedure's diagnosis links in DisplayOrder. The visit diagnosis is loaded
        /// separately for its display order and for its description, which fall back to -1 and an
        /// empty string when it is missing.
        /// </summary>
        public List<VisitProcedureDXAssociationDto> GetVisitProcedureDXAssociation(ObjectContext objectContext, OrderServiceDetailDto dto)
        {
            List<VisitProcedureDXAssociationDto> list = new List<VisitProcedureDXAssociationDto>();

            FetchSpecification fetchSpecification = new FetchSpecification(typeof(VisitProcedureDiagnosis));
            Neo.Core.Qualifiers.DynamicQualifier dynamicQualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            dynamicQualifier.AppendCondition("VisitProcedureUid", dto.Pk);
            fetchSpecification.Qualifier = dynamicQualifier.Qualifer;

            IEntityObjectList<VisitProcedureDiagnosis> visitProcedureDiagnoses = objectContext.GetObjects<VisitProcedureDiagnosis>(fetchSpecification);
            visitProcedureDiagnoses.Sort("DisplayOrder");

            foreach (VisitProcedureDiagnosis vpd in visitProcedureDiagnoses)
            {
                VisitProcedureDXAssociationDto visitProcedureDXAssociationDto = new VisitProcedureDXAssociationDto
                {
                    DisplayOrder = vpd.DisplayOrder,
                    VisitDiagnosisDisplayOrder = GetVisiDiagnosisDisplayOrder(objectContext, vpd.VisitDiagnosisUid), 
                    VisitProcedureId = vpd.VisitProcedureUid,
                    VisitDiagnosisId = vpd.VisitDiagnosisUid,
                    ProcedureDescription = dto.Description,
                    DiagnosisDescription = GetVisiDiagnosisDescription(objectContext, vpd.VisitDiagnosisUid)
                };

                list.Add(visitProcedureDXAssociationDto);
            }

            return list;
        }

        #endregion

        #region IFnd members

        /// <summary>
        /// Loads the visit's current orders, keeps those whose performed flag matches, copies them
        /// into new DTOs and sorts them by display order. Every kept row triggers its own lookups
        /// for demographics, diagnosis links, vaccine type, immunization status, templates and
        /// DPNs, so the cost grows with the number of orders.
        /// </summary>
        public CommandResult<IList<OrderServiceDetailDto>> GetCurrentVisitProcedures(ObjectContext objectContext, Guid visitId, CurrentUserDPNSettingsDto userSettingsDto, bool isPerformed, Guid userId, TokenType currentUserTokenType)
        {
            var result = new List<OrderServiceDetailDto>();

            DbObjectContextCommand command = new Neo.Database.DbObjectContextCommand("LoadCurrentOrdersForFND");
            command.AddParameter("@visitUid", visitId);
            // The as cast turns a null or non-string result into null.
            string xml = objectContext.ExecuteScalar(command) as string;

            string root = "ArrayOfOrderServiceDetailDto";
            // The stored procedure returns sibling elements without a single root, so they are
            // wrapped in the list root that XmlSerializer expects. A null result concatenates to
            // bare root tags, and the list comes back empty.
            XDocument doc = XDocument.Parse("<" + root + ">" + xml + "</" + root + ">");

            var data = DeserializeParams<OrderServiceDetailDto>(doc);

            data.ForEach(x =>
            {
                // Only rows whose IsPerformed equals the argument are kept, so one call returns
                // either ordered or performed procedures, never both.
                if (x.IsPerformed == isPerformed)
                {
                    result.Add(new OrderServiceDetailDto
                    {
                        Pk = x.Pk,
                        ProcedureUid = x.ProcedureUid,
                        Code = x.Code,
                        ShortDescription = x.ShortDescription,
                        Description = x.Description,
                        ABN = x.ABN,
                        Qty = x.Qty,
                        Notes = StringConverts.BodyOnly(StringConverts.ConvertTextToHtml(x.Notes)),
                        Modifiers = x.Modifiers,
                        ModifierName1 = x.ModifierName1,
                        ProcedureModifier1Uid = x.ProcedureModifier1Uid,
                        ModifierName2 = x.ModifierName2,
                        ProcedureModifier2Uid = x.ProcedureModifier2Uid,
                        ModifierName3 = x.ModifierName3,
                        ProcedureModifier3Uid = x.ProcedureModifier3Uid,
                        ModifierName4 = x.ModifierName4,
                        ProcedureModifier4Uid = x.ProcedureModifier4Uid,
                        Negation = x.Negation,
                        NegationReasonUid = x.NegationReasonUid,
                        Lab = x.Lab,
                        LaboratoryUid = x.LaboratoryUid,
                        Include = x.Include,
                        AddToHistoryGroupUid = x.AddToHistoryGroupUid,
                        IsPerformed = x.IsPerformed,
                        IsEM = x.IsEM,
                        DisplayOrder = x.DisplayOrder,
                        IsDPNPresent = x.IsDPNPresent,
                        Demographics = SetPatientInfo(objectContext, visitId),
                        VisitProcedureDXAssociation = GetVisitProcedureDXAssociation(objectContext, x),
                        TypeOfVaccineId = GetTypeofVaccineId(objectContext, x.Pk),
                        IsImmunizationProcedureComplete = GetImmunizationProcedureComplete(objectContext, x.Pk),
                        UserDefinedTemplateList = _procedureNoteService.GetUserDefinedTemplate(objectContext, x, userSettingsDto.DynamicProcedureNoteXml),
                        DpnList = GetDPNs(objectContext, x, userSettingsDto.DynamicProcedureNoteXml, userId, currentUserTokenType),
                        DpnGroupUid = x.DpnGroupUid,
                        UserDefinedTemplateUid = x.UserDefinedTemplateUid,
                        AucCdsmStatus = x.AucCdsmStatus
                    });
                }
            });

            // Sorted after copying, so the display order decides the sequence whatever order the
            // stored procedure returned.
            result.Sort(new SortCurrentDisplayOrderComparer());
            return CommandResult.Success<IList<OrderServiceDetailDto>>(result);
        }

        /// <summary>
        /// Orders rows by their display order formatted as text.
        /// </summary>
        private class SortCurrentDisplayOrderComparer : IComparer<OrderServiceDetailDto>
        {
            public int Compare(OrderServiceDetailDto x, OrderServiceDetailDto y)
            {
                // The format pads the integer part to nine digits, so for non-negative values the
                // text order follows numeric order. Example: 2 becomes 000000002 and 10 becomes
                // 000000010, so 2 sorts before 10.
                return string.Compare(x.DisplayOrder.ToString("000000000.#"), y.DisplayOrder.ToString("000000000.#"));
            }
        }

        /// <summary>
        /// Same wrap, deserialize, filter and sort steps as GetCurrentVisitProcedures, but for the
        /// patient's outstanding orders and without any per-row lookups.
        /// </summary>
        public CommandResult<IList<OutstandingOrderDetailDto>> GetOutstandingOrders(ObjectContext objectContext, Guid patientId, bool isPerformed)
        {
            var result = new List<OutstandingOrderDetailDto>();

            DbObjectContextCommand command = new Neo.Database.DbObjectContextCommand("LoadOutstandingOrdersForFND");
            command.AddParameter("@patientUid", patientId);
            // Guid.Empty is passed as the visit to exclude.
            command.AddParameter("@excludeVisitUid", Guid.Empty);
            string xml = objectContext.ExecuteScalar(command) as string;

            string root = "ArrayOfOutstandingOrderDetailDto";
            XDocument doc = XDocument.Parse("<" + root + ">" + xml + "</" + root + ">");

            var data = DeserializeParams<OutstandingOrderDetailDto>(doc);

            data.ForEach(x =>
            {
                // Keeps only rows whose IsPerformed matches the argument.
                if (x.IsPerformed == isPerformed)
                {
                    result.Add(new OutstandingOrderDetailDto
                    {
                        Pk = x.Pk,
                        ProcedureUid = x.ProcedureUid,
                        Code = x.Code,
                        Description = x.Description,
                        Notes = StringConverts.BodyOnly(StringConverts.ConvertTextToHtml(x.Notes)),
                        VisitDate = x.VisitDate,
                        OrderDate = x.OrderDate,
                        DueDate = x.DueDate,
                        StartDate = x.StartDate,
                        StopDate = x.StopDate,
                        LabName = x.LabName,
                        ProviderName = x.ProviderName,
                        StatusName = x.StatusName,
                        UrgencyName = x.UrgencyName,
                        PrmAccessionNumber = x.PrmAccessionNumber,
                        LabAccessionNumber = x.LabAccessionNumber,
                        LabOrderCode = x.LabOrderCode,
                        IsPerformed = x.IsPerformed,
                        DisplayOrder = x.DisplayOrder,
                        IDC10 = x.IDC10
                    });
                }
            });

            result.Sort(new SortOutstandingDisplayOrderComparer());

            return CommandResult.Success<IList<OutstandingOrderDetailDto>>(result);
        }

        private class SortOutstandingDisplayOrderComparer : IComparer<OutstandingOrderDetailDto>
        {
            public int Compare(OutstandingOrderDetailDto x, OutstandingOrderDetailDto y)
            {
                return string.Compare(x.DisplayOrder.ToString("000000000.#"), y.DisplayOrder.ToString("000000000.#"));
            }
        }

        /// <summary>
        /// Builds a create request from the DTO and delegates creation to the visit procedure
        /// service. On success it copies the editable fields onto the new entity, updates or adds
        /// the patient's procedure history when needed, saves once and reports whether
        /// immunizations were added. Duplicates of the same procedure are allowed.
        /// </summary>
        public CommandResult<CreatedVisitProcedureResultDto> AddVisitProcedure(ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, CurrentUserSettingsDto currentUserSettings, Guid visitId, OrderServiceDetailDto orderServiceDetail, Guid? dstConfigId)
        {
            ProviderBase.AutoLinkDxCpts autoLinkDxCptsOverride = ProviderBase.AutoLinkDxCpts.Default;

            Visit visit = objectContext.GetObject<Visit>(visitId);
            // && binds tighter than ||, so the provider's setting is used when a DST config id is
            // given, or when the provider's setting isn't Default. Example: a DST id with no
            // provider still yields Default through the fallback.
            if (dstConfigId.HasValue && dstConfigId != Guid.Empty || visit?.Provider != null && visit.Provider.AutoLinkDxCpt != ProviderBase.AutoLinkDxCpts.Default)
            {
                autoLinkDxCptsOverride = visit?.Provider?.AutoLinkDxCpt ?? ProviderBase.AutoLinkDxCpts.Default;
            }

            var procedureDto = new ProcedureDto()
            {
                ProcedureId = orderServiceDetail.ProcedureUid,
                Code = orderServiceDetail.Code,
                ShortDescription = orderServiceDetail.ShortDescription,
                Notes = StringConverts.ConvertHtmlToText(orderServiceDetail.Notes)
            };

            List<Guid> typeOfVaccineIds = new List<Guid>();

            // A vaccine type is passed on only when the DTO carries a non-empty one; otherwise the
            // list is empty.
            if (orderServiceDetail.TypeOfVaccineId.HasValue && orderServiceDetail.TypeOfVaccineId != Guid.Empty)
            {
                typeOfVaccineIds.Add(orderServiceDetail.TypeOfVaccineId.Value);
            }

            var customCreatedVpDto = new VisitProcedureCreateDto
            {
                IsPerformed = orderServiceDetail.IsPerformed,
                ProcedureCategoryId = orderServiceDetail.ProcedureCategoryId, 
                ProcedurePanelId = orderServiceDetail.ProcedurePanelUid, 
                IsAutoLinkDxCpt = autoLinkDxCptsOverride,
                IsAllowDuplicates = true, 
                TypeOfVaccines = typeOfVaccineIds.ToList()
            };

            var restVpDto = new VisitProcedureCreateRequestDto()
            {
                Procedure = procedureDto,
                CreateDto = customCreatedVpDto
            };


            // Reads the Result of the service call, so this method returns only after creation has
            // finished.
            CommandResult<CreatedVisitProcedure> result =  _visitProcedureService.CreateVisitProcedure(objectContext, user, currentUserSettings, visit, restVpDto).Result;
            if (!result.IsSuccess)
            {
                // All validation messages are joined, one per line, after the procedure's
                // description.
                string errors = string.Join(Environment.NewLine, result.ValidationResult.Errors.Select(y => y.ErrorMessage));
                
                string errorMsg = "Failed to add procedure " + orderServiceDetail.Description + ". " + errors;
                return CommandResult.Failure<CreatedVisitProcedureResultDto>(errorMsg);
            }
            
            var vpResult = result.Result;

            VisitProcedure visitProcedure = vpResult.VisitProcedure;

            // The new entity gets the screen's modifiers, quantity, notes and negation reason
            // before it is saved.
            MapToVisitProcedure(visitProcedure, orderServiceDetail);

            // History is touched only for an open visit with a chosen history group. An existing
            // history entry is moved to that group; otherwise the procedure is added to the
            // history.
            if (!visit.IsCompleted && orderServiceDetail.AddToHistoryGroupUid != Guid.Empty)
            {
                var procHistoryUtil = new cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory.ProcedureHistoryUtility(visit, restrictedVisitUids);
                var patProcHistory = procHistoryUtil.FindPatientProcedureHistory(visitProcedure);
                if (patProcHistory != null)
                {
                    procHistoryUtil.UpdateHistoryGroup(patProcHistory, orderServiceDetail.AddToHistoryGroupUid);
                }
                else
                {
                    patProcHistory = procHistoryUtil.AddPatientProcedure(visitProcedure, null);
                }
            }

            // A single SaveChanges persists the created procedure, the mapped fields and the
            // history changes together.
            objectContext.SaveChanges();

            var createdVpDto = new CreatedVisitProcedureResultDto
            {
                ImmunizationsChanged = vpResult.ImmunizationsAdded
            };

            return CommandResult.Success<CreatedVisitProcedureResultDto>(createdVpDto);
        }

        /// <summary>
        /// Fails with "Pk is invalid" when the procedure isn't found. The visit's completion state
        /// and the strike-out flag are passed to the service, and changes are saved only when it
        /// reports success.
        /// </summary>
        public CommandResult<DeletedVisitProcedureResultDto> DeleteVisitProcedure(ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, OrderServiceDetailDto orderServiceDetail)
        {
            VisitProcedure visitProcedure = objectContext.GetObject<VisitProcedure>(orderServiceDetail.Pk);
            if (visitProcedure == null)
            {
                return CommandResult.Failure<DeletedVisitProcedureResultDto>("Pk is invalid");
            }

            var visit = objectContext.GetObject<Visit>(visitProcedure.VisitUid);


            // The service receives both flags, so deleting on a completed visit and striking out
            // lab orders are decided there.
            VisitProcedureDeleteRequestDto deleteRequestDto = new VisitProcedureDeleteRequestDto()
            {
                IsCompleted = visit.IsCompleted,
                StrikeoutLabOrder = orderServiceDetail.IsStrikeoutLabOrder
            };

            (bool success, DeletedVisitProcedure result) = _visitProcedureService.DeleteVisitProcedure(objectContext, user, visit, visitProcedure,deleteRequestDto);
            
            // On failure nothing is saved, and the message is generic rather than the service's
            // own.
            if (!success)
            {
                return CommandResult.Failure<DeletedVisitProcedureResultDto>("visit procedure was not deleted");
            }

            objectContext.SaveChanges();
            var dto = new DeletedVisitProcedureResultDto { ImmunizationsChanged = result.ImmunizationsRemoved };
            return CommandResult.Success<DeletedVisitProcedureResultDto>(dto);
        }

        /// <summary>
        /// Copies the editable fields onto the stored procedure and saves. The DTO it received is
        /// returned unchanged as the result.
        /// </summary>
        public CommandResult<OrderServiceDetailDto> EditVisitProcedure(ObjectContext objectContext, OrderServiceDetailDto orderServiceDetail)
        {
            // Holds the same reference as the parameter, so the response is exactly the incoming
            // DTO.
            var origOrderServiceDetail = orderServiceDetail;

            VisitProcedure visitProcedure = objectContext.GetObject<VisitProcedure>(orderServiceDetail.Pk);
            if (visitProcedure == null)
            {
                return CommandResult.Failure<OrderServiceDetailDto>("Pk is invalid");
            }

            MapToVisitProcedure(visitProcedure, orderServiceDetail);

            objectContext.SaveChanges();

            return CommandResult.Success<OrderServiceDetailDto>(origOrderServiceDetail);
        }

        /// <summary>
        /// Renumbers the procedures 1, 2, 3 and so on in list order, changing only the ones whose
        /// DisplayOrder differs. The DTOs are updated in place and returned.
        /// </summary>
        public CommandResult<IList<OrderServiceDetailDto>> UpdateVisitProcedureDisplayOrder(ObjectContext objectContext, List<OrderServiceDetailDto> orderServiceDetailList)
        {
            var currentValue = 1;

            foreach (var order in orderServiceDetailList)
            {
                // Example: incoming orders 5, 2, 3 give the first one 1 (changed) while the second
                // and third already match 2 and 3 and are left alone.
                if (order.DisplayOrder != currentValue)
                {
                    order.DisplayOrder = currentValue;

                    VisitProcedure visitProcedure = objectContext.GetObject<VisitProcedure>(order.Pk);
                    if (visitProcedure != null)
                    {
                        visitProcedure.DisplayOrder = currentValue;
                    }
                    else
                    {
                        // Returns without SaveChanges; entities renumbered earlier in this loop
                        // stay changed, but unsaved, in the context.
                        return CommandResult.Failure<IList<OrderServiceDetailDto>>("Pk is invalid");
                    }
                }

                currentValue++;
            }

            objectContext.SaveChanges();

            return CommandResult.Success<IList<OrderServiceDetailDto>>(orderServiceDetailList);
        }

        /// <summary>
        /// Makes the stored diagnosis links of the procedure match the given list. Links absent
        /// from the list are deleted, and listed ones are updated or created with the given display
        /// order. Links are matched by the pair of visit procedure id and visit diagnosis id.
        /// </summary>
        public CommandResult<List<VisitProcedureDXAssociationDto>> UpdateVisitProcedureDXAssociation(ObjectContext objectContext, Guid visitProcedureId, List<VisitProcedureDXAssociationDto> visitProcedureDXAssociations)
        {
            FetchSpecification fetchSpecification = new FetchSpecification(typeof(VisitProcedureDiagnosis));
            Neo.Core.Qualifiers.DynamicQualifier dynamicQualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            dynamicQualifier.AppendCondition("VisitProcedureUid", visitProcedureId);
            fetchSpecification.Qualifier = dynamicQualifier.Qualifer;

            IEntityObjectList<VisitProcedureDiagnosis> visitProcedureDiagnoses = objectContext.GetObjects<VisitProcedureDiagnosis>(fetchSpecification);

            // Deletions are collected first and carried out after the loop, so the fetched list
            // isn't changed while it is being enumerated.
            Queue<VisitProcedureDiagnosis> deleteQue = new Queue<VisitProcedureDiagnosis>();

            // The sort affects only the order in which removals are queued, not the result.
            visitProcedureDiagnoses.Sort("DisplayOrder");

            // delete the vpds that have been removed
            foreach (VisitProcedureDiagnosis vpd in visitProcedureDiagnoses)
            {
                bool found = false;
                foreach (VisitProcedureDXAssociationDto vpdDto in visitProcedureDXAssociations)
                {
                    // A stored link is kept when any DTO names the same procedure and diagnosis
                    // pair.
                    if ((vpdDto.VisitProcedureId == vpd.VisitProcedureUid) && (vpdDto.VisitDiagnosisId == vpd.VisitDiagnosisUid))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    deleteQue.Enqueue(vpd);
                }
            }

            while (deleteQue.Count > 0)
            {
                var visitProceduresDiagnosisToDelete = deleteQue.Dequeue();
                if (visitProceduresDiagnosisToDelete != null)
                {
                    // Each link is loaded again by its uid before it is deleted.
                    var detetObj = objectContext.GetObject<VisitProcedureDiagnosis>(visitProceduresDiagnosisToDelete.VisitProcedureDiagnosisUid);
                    if (detetObj != null)
                    {
                        detetObj.Delete();
                    }
                }
            }

            // reload the list to get the possible updated values 
            visitProcedureDiagnoses = objectContext.GetObjects<VisitProcedureDiagnosis>(fetchSpecification);

            foreach (VisitProcedureDXAssociationDto vpdDto in visitProcedureDXAssociations)
            {
                // Matches on the pair from the DTO, so a DTO naming a different procedure than
                // visitProcedureId won't match the fetched rows and leads to a new link being
                // created.
                VisitProcedureDiagnosis vpd = visitProcedureDiagnoses.FindFirst("VisitProcedureUid = {0} and VisitDiagnosisUid = {1}", vpdDto.VisitProcedureId, vpdDto.VisitDiagnosisId);
                if (vpd != null) // found it so update the displayOrder
                {
                    vpd.DisplayOrder = vpdDto.DisplayOrder;
                }
                else // create
                {
                    // New links take their procedure id from the DTO, not from the
                    // visitProcedureId argument.
                    vpd = objectContext.CreateObject<VisitProcedureDiagnosis>();
                    vpd.DisplayOrder = vpdDto.DisplayOrder;
                    vpd.VisitDiagnosisUid = vpdDto.VisitDiagnosisId;
                    vpd.VisitProcedureUid = vpdDto.VisitProcedureId;
                }
            }

            // Deletions, updates and creations are saved together.
            objectContext.SaveChanges();

            return CommandResult.Success<List<VisitProcedureDXAssociationDto>>(visitProcedureDXAssociations);
        }

        /// <summary>
        /// Runs the DPN order action for the Orderable time first and returns its result unchanged
        /// when it fails. It then collects the procedures of the chosen orders and passes them to
        /// PerformSendOrders, whose non-empty message becomes a failure. SaveChanges runs only when
        /// procedures were passed on and all checks passed.
        /// </summary>
        public CommandResult<bool> SendOrders(ObjectContext objectContext, IChartAccessUtility cau, CurrentUserDto user, Guid visitId, bool sendAll, List<FndCheckoutOrderDto> orders)
        {
            Visit visit = objectContext.GetObject<Visit>(visitId);
            if (visit == null)
            {
                return CommandResult.Failure<bool>("visitId is invalid");
            }
            
            bool orderCreated = false;

            List<VisitProcedure> vpList = new List<VisitProcedure>();

            // This runs before any order is chosen, so it happens even when no order ends up being
            // sent.
            var fndDpnServiceResult = _fndDpnService.CreateOrderAction(objectContext, visitId, RelDpnGroupOrderAction.OrderActionTimes.Orderable, user, cau);

            if (!fndDpnServiceResult.IsSuccess)
            {
                return fndDpnServiceResult;
            }

            if (orders != null)
            {
                orders.ForEach(x =>
                {
                    // An order is chosen when it is ready, or when sendAll is set, and it hasn't
                    // been sent yet. Example: not ready, sendAll true and not sent means chosen;
                    // an order already sent is never chosen.
                    if ((x.ReadyToSend || sendAll) && !x.Sent)
                    {
                        VisitProcedure vp = objectContext.GetObject<VisitProcedure>(x.VisitProcedureId);
                        if (vp != null)
                        {
                            vpList.Add(vp);
                        }
                    }
                });

                // With no chosen procedures, PerformSendOrders isn't called, and success is
                // returned without saving.
                if (vpList.Count > 0)
                {
                    var performResult = PerformSendOrders(cau, user, visit, vpList);
                    // A non-empty string from PerformSendOrders is returned as the failure
                    // message, and nothing is saved.
                    if (!string.IsNullOrEmpty(performResult))
                    {
                        return CommandResult.Failure<bool>(performResult);
                    }
                    
                    // Set whenever procedures were handed over and passed the checks, even when
                    // none of them had unsent orders.
                    orderCreated = true;
                }

                
            }

            // Saving here also persists the orders, messages and accession command that
            // PerformSendOrders added to the context.
            if (orderCreated)
            {
                objectContext.SaveChanges();
            }

            return CommandResult.Success<bool>(true);
        }
        #endregion

        /// <summary>
        /// Delegates the note update to the procedure-note service and returns its result
        /// unchanged.
        /// </summary>
        public CommandResult<bool> UpdateProcedureNote(ObjectContext objContext, Guid patientId, Guid visitId, UserDefinedTemplateDto dto)
        {
            CommandResult<bool> commandResult = _procedureNoteService.UpdateProcedureNote(objContext, patientId, visitId, dto);
            return commandResult;
        }
    }
}
