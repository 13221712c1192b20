/*
 * Builds an XML "Fields" element that lists the data fields a form layout content source exposes
 * for a chosen root. Patient and Superbill roots read user-setting form links, and Visit reads
 * clinical note type form links. For each link with a content-source type name, an
 * IContentSourceFields object is created by name and appends its fields. The VisitAssessmentForm
 * and PatientCaseForm roots instead read designer form layouts and add their fields through
 * DesignerContentSourceFields. All of these writers append into the same "Fields" element, which
 * is returned.
 */
using System;
using System.Collections;
using System.Xml.Linq;

using ApplicationServer.Interfaces;

using Framework.Activation;

using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;

using Neo.Core;

namespace FrameworkBO.Util.DataFormatters
{
    public class FormLayoutContentSource
    {
        /// <summary>
        /// The member names matter as well as the numbers, because GetUserSettingForms queries on
        /// the name returned by ToString, such as "Patient" or "Superbill". Renaming a member
        /// changes which rows match.
        /// </summary>
        public enum ContentSourceRoot
        {
            Patient = 0,
            Superbill = 1,
            Visit = 2,
            VisitAssessmentForm = 3,
            PatientCaseForm = 4
        }

        /// <summary>
        /// Passing a null form name means every designer form of the root is included, with no
        /// filtering by name.
        /// </summary>
        public static XElement GetDataFormatter(ContentSourceRoot contentSourceRoot, ObjectContext objectContext)
        {
            return GetDataFormatter(contentSourceRoot, objectContext, null);
        }

        /// <summary>
        /// Unknown enum values throw ApplicationException before any fetch results are used. A root
        /// with nothing to add returns an empty "Fields" element rather than null.
        /// </summary>
        public static XElement GetDataFormatter(ContentSourceRoot contentSourceRoot, ObjectContext objectContext, string assessmentFormName)
        {
            // This stays null for the two designer roots, so the link loop below runs only for
            // Patient, Superbill and Visit.
            IList forms = null;

            XElement fields = new XElement("Fields");

            switch (contentSourceRoot)
            {
                // Patient falls through to Superbill, so both use the same query with their own
                // name as the Type value.
                case ContentSourceRoot.Patient:

                case ContentSourceRoot.Superbill:
                    forms = GetUserSettingForms(objectContext, contentSourceRoot);
                    break;

                case ContentSourceRoot.Visit:
                    forms = GetVisitForms(objectContext);
                    break;

                case ContentSourceRoot.VisitAssessmentForm:
                    var formsVisitAssessment = GetVisitAssessmentForms(objectContext);
                    DesignerContentSourceFields fields2 = new DesignerContentSourceFields();
                    foreach (var form in formsVisitAssessment)
                    {
                        // The name comparison is ordinal and case-sensitive. A name that matches
                        // no form leaves "Fields" empty for this root.
                        if (assessmentFormName == null || assessmentFormName.Equals(form.Name))
                            fields2.AddFields(fields, form.Name, "", form.Data);
                    }
                    break;

                case ContentSourceRoot.PatientCaseForm:
                    var formsPatientCase = GetPatientCaseForms(objectContext);
                    DesignerContentSourceFields fields3 = new DesignerContentSourceFields();
                    foreach (var form in formsPatientCase)
                    {
                        if (assessmentFormName == null || assessmentFormName.Equals(form.Name))
                            fields3.AddFields(fields, form.Name, "", form.Data);
                    }
                    break;

                default:
                    throw new ApplicationException("The ContentSourceRoot of type " + contentSourceRoot + " was not handled");
            }

            // Only the link-based roots reach this block. The designer roots have already written
            // their fields inside the switch.
            if (forms != null)
            {
                foreach (IRelFormLayout relForm in forms)
                {
                    // The Visit query filters out only null type names, so this check also skips
                    // links whose type name is an empty string.
                    if (!string.IsNullOrEmpty(relForm.FormLayout.UIControl.ContentSourceFieldsAQN))
                    {
                        // The type is resolved from its assembly-qualified name at run time. Each
                        // link gets its own instance, created afresh on every call.
                        IContentSourceFields contSource = TypeResolver.CreateInstance(relForm.FormLayout.UIControl.ContentSourceFieldsAQN) as IContentSourceFields;
                        if (contentSourceRoot == ContentSourceRoot.Visit)
                            contSource.AddFields(fields, relForm.Caption, relForm.DataTag + "/current", relForm.FormLayout.Data);
                        else
                            contSource.AddFields(fields, relForm.Caption, relForm.DataTag, relForm.FormLayout.Data);
                    }
                }
            }

            return fields;
        }

        /// <summary>
        /// This gives the same result as the three-argument overload. Here the form name is an
        /// optional parameter, defaulting to null.
        /// </summary>
        public static XElement GetDataFormatterX(ContentSourceRoot contentSourceRoot, ObjectContext objectContext, string assessmentFormName = null)
        {
            IList forms = null;
            XElement fields = new XElement("Fields");

            switch (contentSourceRoot)
            {
                case ContentSourceRoot.Patient:
                case ContentSourceRoot.Superbill:
                    forms = GetUserSettingForms(objectContext, contentSourceRoot);
                    break;

                case ContentSourceRoot.Visit:
                    forms = GetVisitForms(objectContext);
                    break;

                case ContentSourceRoot.VisitAssessmentForm:
                    var formsVisitAssessment = GetVisitAssessmentForms(objectContext);
                    DesignerContentSourceFields fields2 = new DesignerContentSourceFields();
                    foreach (var form in formsVisitAssessment)
                    {
                        if (assessmentFormName == null || assessmentFormName.Equals(form.Name))
                            fields2.AddFields(fields, form.Name, "", form.Data);
                    }
                    break;

                case ContentSourceRoot.PatientCaseForm:
                    var formsPatientCase = GetPatientCaseForms(objectContext);
                    DesignerContentSourceFields fields3 = new DesignerContentSourceFields();
                    foreach (var form in formsPatientCase)
                    {
                        if (assessmentFormName == null || assessmentFormName.Equals(form.Name))
                            fields3.AddFields(fields, form.Name, "", form.Data);
                    }
                    break;

                default:
                    throw new ApplicationException("The ContentSourceRoot of type " + contentSourceRoot + " was not handled");
            }

            if (forms != null)
            {
                foreach (IRelFormLayout relForm in forms)
                {
                    if (!string.IsNullOrEmpty(relForm.FormLayout.UIControl.ContentSourceFieldsAQN))
                    {
                        IContentSourceFields contSource = TypeResolver.CreateInstance(relForm.FormLayout.UIControl.ContentSourceFieldsAQN) as IContentSourceFields;
                        if (contentSourceRoot == ContentSourceRoot.Visit)
                            contSource.AddFields(fields, relForm.Caption, relForm.DataTag + "/current", relForm.FormLayout.Data);
                        else
                            contSource.AddFields(fields, relForm.Caption, relForm.DataTag, relForm.FormLayout.Data);
                    }
                }
            }

            return fields;
        }

        private static IList GetUserSettingForms(ObjectContext objectContext, ContentSourceRoot contentSourceRoot)
        {
            var fspecForms = new FetchSpecification<RelFormLayoutUserSetting>(objectContext);
            // For the Superbill root this becomes "Type=Superbill", which matches links whose Type
            // column stores the enum member name.
            fspecForms.Qualifier = Qualifier.Format("Type={0}", contentSourceRoot.ToString());
            return fspecForms.GetObjects();
        }

        private static IList GetVisitForms(ObjectContext objectContext)
        {
            var fspecForms = new FetchSpecification<RelFormLayoutClinicalNoteType>(objectContext);
            // Links of every clinical note type are returned, so fields from all note types are
            // merged into one list.
            fspecForms.Qualifier = Qualifier.Format("FormLayout.UIControl.ContentSourceFieldsAQN != {0}", null); //no fields aqn, nothing to do
            return fspecForms.GetObjects();
        }

        private static IEntityObjectList<ListFormLayout> GetVisitAssessmentForms(ObjectContext objectContext)
        {
            var fspec = new FetchSpecification<ListFormLayout>(objectContext);
            // Forms are selected by the exact AQN of their UI control. A layout using any other
            // control, or a renamed control class, is not returned.
            fspec.Qualifier = Qualifier.Format("UIControl.AQN = {0}", "cyviRix.Prm.Client.UI.FNC.Controls.ControlAssessmentDesigner");
            return fspec.GetObjects();
        }

        private static IEntityObjectList<ListFormLayout> GetPatientCaseForms(ObjectContext objectContext)
        {
            var fspec = new FetchSpecification<ListFormLayout>(objectContext);
            // This works like the assessment query but selects note designer layouts. It feeds the
            // PatientCaseForm root.
            fspec.Qualifier = Qualifier.Format("UIControl.AQN = {0}", "cyviRix.Prm.Client.UI.FNC.Controls.ControlNoteDesigner");
            return fspec.GetObjects();
        }
    }
}
