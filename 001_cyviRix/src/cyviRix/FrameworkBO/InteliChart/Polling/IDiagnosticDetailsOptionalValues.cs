/*
 * Declares the optional stage of a fluent builder. Each With method returns this same interface so
 * that calls chain, and Build ends the chain with a DiagnosticDetails. The stage is reached from
 * IDiagnosticDetailsReason.WithReason, so a reason is supplied first.
 */
using System;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
    public interface IDiagnosticDetailsOptionalValues
    {
        IDiagnosticDetailsOptionalValues WithDralanoMessageId(string messageId);
        IDiagnosticDetailsOptionalValues WithCondition(string messageObjectId);
        IDiagnosticDetailsOptionalValues WithFirstName(string firstName);
        IDiagnosticDetailsOptionalValues WithLastName(string lastName);
        IDiagnosticDetailsOptionalValues WithMessageObjectId(string messageObjectId);
        IDiagnosticDetailsOptionalValues WithPatientExternalId(string patientExternalId);
        IDiagnosticDetailsOptionalValues WithRelationship(string messageObjectId);
        IDiagnosticDetailsOptionalValues WithReportedDate(DateTime messageObjectId);

        IDiagnosticDetailsOptionalValues WithIcTransactedIdentifierParameters(
            IcTransactedIdentifierParameters icTransactedIdentifierParameters);
        /// <summary>
        /// Build is the only member here that returns DiagnosticDetails rather than the builder, so
        /// it closes any chain.
        /// </summary>
        DiagnosticDetails Build();
    }
}
