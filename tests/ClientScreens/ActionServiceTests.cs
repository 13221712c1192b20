/*
 * Drives the action engine from a started server's container with in-memory controls. The test
 * assigns the controls to ActionControls, parses stored states from JSON, asks which state kinds a
 * fired control name needs recalculated, and evaluates a state against the controls. Evaluation
 * reads the controls on every call, so changing a control's Current or Hidden between calls
 * changes the outcome without parsing again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using cyviRix.FrameworkBO.ActionsEngine.Dtos;
using cyviRix.FrameworkBO.ActionsEngine.Enums;
using cyviRix.FrameworkBO.ActionsEngine.Interfaces;
using cyviRix.FrameworkBO.Interfaces.ActionsEngine;
using FrameworkBO.Host;
using Xunit;

namespace FrameworkBO.Tests.ClientScreens
{
    /// <summary>
    /// The screen action engine: stored action states are read back with their rule kinds, the states that a fired
    /// control touches are picked out, and a state's rules are judged on the controls' values (AND before OR; a hidden
    /// control counts with its default value).
    /// </summary>
    [Collection("Start")]
    public class ActionServiceTests
    {
        /// <summary>
        /// Visible has one top-level rule on ChkSmoker, joined by AND to a nested group of two
        /// rules, and the TxtPacks rule in that group carries no Values. Required has a single rule
        /// on DrpStatus, and Disabled is absent.
        /// </summary>
        const string States = "{\"Visible\":{\"Rules\":[{\"ControlName\":\"ChkSmoker\",\"Operator\":\"Equals\",\"Conjunction\":\"AND\",\"Values\":[true]}," +
            "{\"Rules\":[{\"ControlName\":\"DrpStatus\",\"Operator\":\"Equals\",\"Conjunction\":\"AND\",\"Values\":[\"Former\"]},{\"ControlName\":\"TxtPacks\",\"Operator\":\"NotEquals\",\"Conjunction\":\"OR\"}]}]}," +
            "\"Required\":{\"Rules\":[{\"ControlName\":\"DrpStatus\",\"Operator\":\"Equals\",\"Conjunction\":\"AND\",\"Values\":[\"Current\"]}]}}";

        [Fact]
        public void StatesAreReadPickedByFiredControlAndJudgedOnControlValues()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var service = server.Container.GetInstance<IActionService>())
            {
                var smoker = new Control<bool>("ChkSmoker", true);
                var packs = new Control<string>("TxtPacks", "");
                var status = new Control<string>("DrpStatus", "Former");
                service.ActionControls = new List<IActionStateControl> { smoker, packs, status };

                ActionStates states = service.ParseActionStates(States);

                Assert.Null(states.Disabled);
                // DrpStatus appears both in Visible's nested group and in Required, so both kinds
                // come back in that order. TxtPacks appears only in Visible.
                Assert.Equal(new List<ActionStateType> { ActionStateType.Visible, ActionStateType.Required }, service.ActionStatesToRecalculate(states, new List<string> { "DrpStatus" }));
                Assert.Equal(new List<ActionStateType> { ActionStateType.Visible }, service.ActionStatesToRecalculate(states, new List<string> { "TxtPacks" }));
                // Smoker is true, status is Former and packs is empty, so the top rule and the
                // first nested rule hold and Visible is true. Required wants Current and fails.
                Assert.True(service.EvaluateState(states.Visible));
                Assert.False(service.EvaluateState(states.Required));

                status.Current = "Never";
                // Status Never breaks the nested AND pair, and the test expects the valueless
                // NotEquals rule on TxtPacks not to hold for an empty string, so Visible turns
                // false.
                Assert.False(service.EvaluateState(states.Visible));
                packs.Current = "2";
                // A non-empty packs value satisfies the valueless NotEquals rule, which is joined
                // to the nested group by OR.
                Assert.True(service.EvaluateState(states.Visible));
                smoker.Hidden = true;
                // Once hidden, ChkSmoker is judged on its DefaultValue, which is false for bool,
                // so the top AND rule fails.
                Assert.False(service.EvaluateState(states.Visible));
            }
        }

        [Fact]
        public void ARuleOnAListControlFiresWithItAndMatchesAnEqualSelection()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var service = server.Container.GetInstance<IActionService>())
            {
                var selected = new List<Guid> { new Guid("5b0a9c3e-6f1d-4a2b-9e8c-1d2f3a4b5c6d") };
                var programs = new Control<List<Guid>>("FindPrograms", new List<Guid>(selected));
                service.ActionControls = new List<IActionStateControl> { programs };

                // The rule's Values holds one JSON array with the selected Guid's text, and the
                // list control's selection is compared with it as a whole.
                ActionStates states = service.ParseActionStates("{\"Visible\":{\"Rules\":[{\"ControlName\":\"FindPrograms\",\"Operator\":\"Equals\",\"Conjunction\":\"AND\",\"Values\":[[\"" + selected[0] + "\"]]}]}}");

                Assert.Equal(new List<ActionStateType> { ActionStateType.Visible }, service.ActionStatesToRecalculate(states, new List<string> { "FindPrograms" }));
                Assert.True(service.EvaluateState(states.Visible));
            }
        }

        /// <summary>A screen control as the client's screens hand the engine one.</summary>
        class Control<T> : IActionStateControl<T>
        {
            /// <summary>
            /// Current and Hidden are public fields so the test can change them after the engine
            /// holds the control. CurrentValue and Visible read them on every access, and
            /// DefaultValue is default(T).
            /// </summary>
            public Control(string name, T current) { Name = name; Current = current; }
            public T Current;
            public bool Hidden;
            public string Name { get; }
            public ActionStates ActionStates { get; set; }
            public IActionService ActionService { get; private set; }
            public bool Disabled => false;
            public bool Visible => !Hidden;
            public T CurrentValue => Current;
            public T DefaultValue => default(T);
            public void SetupActionStates(IActionService actionService) { ActionService = actionService; }
            public void OnActionChange(List<string> controlNames) { }
        }
    }
}
