/*
 * Holds the identifiers and names passed to a macro action, filled in through the nested fluent
 * Builder. Each Builder setter stores one value in a private field and returns the same builder so
 * calls chain. Build or an implicit conversion then copies the fields into a new instance, whose
 * properties other than MacroName cannot be set from outside.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.FND.Macros
{
    public class ActionValueParameters
    {
        public Guid MacroUid { get; private set; }

        public Guid CurrentUserUid { get; private set; }

        public Guid PatientUid { get; private set; }
        public IEnumerable<Guid> SelectionUids { get; private set; }
        public Guid VisitUid { get; private set; }
        public string EditorName { get; private set; }
        public string ActionAqn { get; private set; }
        /// <summary>
        /// Unlike the other properties, MacroName has a public setter, so it can still be changed
        /// after the instance is built.
        /// </summary>
        public string MacroName { get; set; }

        public class Builder
        {
            private Guid macroUid;
            private Guid currentUserUid;
            private Guid patientUid;
            /// <summary>
            /// Only the reference is kept, and Create assigns the same sequence without enumerating
            /// it, so the built instance sees the sequence as it is when read.
            /// </summary>
            private IEnumerable<Guid> selectionUids;
            private Guid visitUid;
            private string editorName;
            private string actionAqn;
            private string macroName;

            public Builder MacroUid(Guid value)
            {
                macroUid = value;
                return this;
            }

            public Builder CurrentUserUid(Guid value)
            {
                currentUserUid = value;
                return this;
            }

            public Builder PatientUid(Guid value)
            {
                patientUid = value;
                return this;
            }

            public Builder SelectionUids(IEnumerable<Guid> value)
            {
                selectionUids = value;
                return this;
            }

            public Builder VisitUid(Guid value)
            {
                visitUid = value;
                return this;
            }

            public Builder EditorName(string value)
            {
                editorName = value;
                return this;
            }

            public Builder ActionAqn(string value)
            {
                actionAqn = value;
                return this;
            }

            public Builder MacroName(string value)
            {
                macroName = value;
                return this;
            }

            public ActionValueParameters Build()
            {
                var val = Create(this);
                return val;
            }

            /// <summary>
            /// Lets a builder be assigned directly to an ActionValueParameters variable without
            /// calling Build; both routes go through Create, so they give the same result.
            /// </summary>
            public static implicit operator ActionValueParameters(Builder builder)
            {
                return Create(builder);
            }

            /// <summary>
            /// Fields never set keep their defaults: Guid.Empty for the identifiers and null for
            /// the strings and SelectionUids. Each call returns a new instance, so one builder can
            /// produce several.
            /// </summary>
            private static ActionValueParameters Create(Builder builder)
            {
                return new ActionValueParameters
                {
                    MacroUid = builder.macroUid,
                    CurrentUserUid = builder.currentUserUid,
                    PatientUid = builder.patientUid,
                    SelectionUids = builder.selectionUids,
                    VisitUid = builder.visitUid,
                    EditorName = builder.editorName,
                    ActionAqn = builder.actionAqn,
                    MacroName = builder.macroName,
                };
            }
        }
    }
}
