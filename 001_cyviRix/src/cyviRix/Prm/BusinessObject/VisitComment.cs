/*
 * Holds the free-text comments for the sections of a visit note, such as Hpi, Ros, PE, Plan, RX
 * and PatientInstruction, with VisitCommentFactory creating instances in an ObjectContext. Most
 * sections have a plain-text property and a matching ...HTML property. These are separate columns,
 * so writing one never updates the other. LastModifiedDate comes from VisitCommentBase, while
 * LastModifiedByUid is declared here. A few string constants name properties for code that needs a
 * field name as text.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Inherits only LastModifiedDate from VisitCommentBase; every other column of the row is
    /// declared in this class.
    /// </summary>
    public class VisitComment : VisitCommentBase
    {
        public string CCComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CCCommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// DSTCommentHTML, EduFormCommentHTML and VisitCommentHTML exist only in HTML form, with no
        /// plain-text partner property.
        /// </summary>
        public string DSTCommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DXComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DXCommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// DisplayOrderProperty and FieldNames.DisplayOrder both hold the text "DisplayOrder".
        /// Either can be used where this property's name is needed as a string, and renaming the
        /// property means updating both.
        /// </summary>
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string DisplayOrderProperty = "DisplayOrder";
        public string EduFormCommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string GeneralComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public string GeneralCommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string HpiComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public string HpiCommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PEComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PECommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Names the plain-text PEComment column, not PECommentHTML.
        /// </summary>
        public const string PECommentProperty = "PEComment";
        public string PatientInstruction { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PatientInstructionHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PhysicianComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PhysicianCommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PlanComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PlanCommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RXComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RXCommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RosComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RosCommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Like PECommentProperty, this names the plain-text RosComment column rather than its HTML
        /// twin.
        /// </summary>
        public const string RosCommentProperty = "RosComment";
        public string SOComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SOCommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SPComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SPCommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string VisitCommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// VisitCommentUid and VisitUid are plain Guid columns. This class exposes no Visit
        /// relation, so callers look up the visit by VisitUid themselves.
        /// </summary>
        public Guid VisitCommentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string VitalComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public string VitalCommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string CurrentEntityName = "VisitComment";
        public static class FieldNames { public const string DisplayOrder = "DisplayOrder"; }
    }

    public class VisitCommentFactory : ObjectFactory<VisitComment>
    {
        /// <summary>
        /// Forwards the context to ObjectFactory&lt;VisitComment&gt; and adds nothing else.
        /// </summary>
        public VisitCommentFactory(ObjectContext context) : base(context) { }
    }
}
