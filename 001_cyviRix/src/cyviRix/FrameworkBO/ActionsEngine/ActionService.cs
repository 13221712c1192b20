/*
 * Gathers control value changes and evaluates visibility, required and disabled rule trees against
 * current control values. FireValueChangeEvent feeds a control name into an Rx pipeline that
 * collects distinct names in a shared dictionary and, once debounceTime milliseconds pass with no
 * new name, raises ValueChangeEvent with all of them and empties the dictionary.
 * ActionStatesToRecalculate maps such a name list to the states whose rules mention those names,
 * and EvaluateState computes one state's rule tree from ActionControls. In configuration mode no
 * pipeline is built and the firing methods do nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using cyviRix.FrameworkBO.ActionsEngine.ActionDeserializers;
using cyviRix.FrameworkBO.ActionsEngine.Dtos;
using cyviRix.FrameworkBO.ActionsEngine.Enums;
using cyviRix.FrameworkBO.ActionsEngine.Interfaces;
using cyviRix.FrameworkBO.Interfaces.ActionsEngine;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.ActionsEngine
{
    public partial class ActionService : IActionService, IDisposable
    {
        /// <summary>
        /// Used as a set of names gathered since the last emitted event; the bool value is always
        /// true, and TryAdd collapses repeated names into one entry.
        /// </summary>
        private ConcurrentDictionary<string, bool> currentControlsChanged;
        private Subject<string> fireEventSubject;
        private IObservable<ConcurrentDictionary<string, bool>> debouncedObservable;
        private IDisposable subscription;
        private bool _configurationMode;
        /// <summary>
        /// Read by the pipeline's Where on every emission, so changing IgnoreFireEvents affects the
        /// next fired name without rebuilding anything.
        /// </summary>
        private bool _ignoreFireEvent;
        
        public delegate void ValueChangeEventHandler(List<string> controlName);
        public event ValueChangeEventHandler ValueChangeEvent;

        public ActionService(bool configurationMode = false, int debounceTime = 50, bool ignoreFireEvents = false)
        {
            _configurationMode = configurationMode;
            _ignoreFireEvent = ignoreFireEvents;
            
            // Returning here leaves the dictionary, subject and subscription null; members that
            // use them return early or use null-conditional calls.
            if (_configurationMode)
            {
                return;
            }
            
            currentControlsChanged = new ConcurrentDictionary<string, bool>();
            
            fireEventSubject = new Subject<string>();
            
            // Throttle passes on only the latest item after debounceTime milliseconds of quiet,
            // and since every item is the same shared dictionary no name is lost. Example: A, B, A
            // fired within 50 ms give one event 50 ms after the last, carrying two names in no set
            // order, on an Rx scheduler thread rather than the caller's.
            debouncedObservable = fireEventSubject
                .Where(_=> !_ignoreFireEvent)
                .Do(controlName =>
                {
                    currentControlsChanged.TryAdd(controlName, true);
                })
                .Select(x => currentControlsChanged)
                .Throttle(TimeSpan.FromMilliseconds(debounceTime));
                
                
             // Names are copied with ToList before the handlers run, then the dictionary is
             // cleared so the next batch starts empty.
             subscription = debouncedObservable.Subscribe(x =>
            {
                ValueChangeEvent?.Invoke(currentControlsChanged.Select(value => value.Key).ToList());
                currentControlsChanged.Clear();
            });
        }

        /// <summary>
        /// Must be set before EvaluateState; each rule finds its control here by Name, and the
        /// first match is used.
        /// </summary>
        public List<IActionStateControl> ActionControls { get; set; }

        public void FireValueChangeEvent(string controlName)
        {
            if (_configurationMode)
            {
                return;
            }
            
            fireEventSubject?.OnNext(controlName);
        }
        
        public void RecalculateStates()
        {
            if (_configurationMode)
            {
                return;
            }
            
            // Raises the event at once with an empty name list, bypassing the debounce and the
            // ignore flag.
            ValueChangeEvent?.Invoke(new List<string>());
        }

        public ActionStates ParseActionStates(string actionStateData)
        {
            ActionStates states = new ActionStates();
            // A null or empty string yields an ActionStates whose three states are all null.
            if (!string.IsNullOrEmpty(actionStateData))
            {
                //Register converter
                JsonSerializerSettings settings = new JsonSerializerSettings();
                settings.Converters.Add(new ActionRuleConverter());
                states = JsonConvert.DeserializeObject<ActionStates>(actionStateData, settings);
            }

            return states;
        }

        public string SerializeActionStates(ActionStates actionStates)
        {
            return JsonConvert.SerializeObject(actionStates);
        }

        public List<ActionStateType> ActionStatesToRecalculate(ActionStates actionStates, List<string> firedControlNames)
        {
            List<ActionStateType> toRecalculate = new List<ActionStateType>();
            // Null states or null rule lists give empty name lists, so that state is never
            // selected.
            List<string> disabledNames = GetControlRuleNames(actionStates?.Disabled?.Rules);
            List<string> visibleNames = GetControlRuleNames(actionStates?.Visible?.Rules);
            List<string> requiredNames = GetControlRuleNames(actionStates?.Required?.Rules);
            
            // Order is fixed as Disabled, Visible, Required, each at most once. An empty
            // firedControlNames, as sent by RecalculateStates, selects nothing; it must not be
            // null.
            if (firedControlNames.Any(x => disabledNames.Contains(x)))
            {
                toRecalculate.Add(ActionStateType.Disabled);
            }
            if (firedControlNames.Any(x => visibleNames.Contains(x)))
            {
                toRecalculate.Add(ActionStateType.Visible);
            }
            if (firedControlNames.Any(x => requiredNames.Contains(x)))
            {
                toRecalculate.Add(ActionStateType.Required);
            }

            return toRecalculate;
        }

        /// <summary>
        /// Flattens a rule tree into the names of its ControlRules, recursing into GroupRules; a
        /// name used twice appears twice. Only the four ControlRule&lt;T&gt; forms
        /// ActionRuleConverter creates are matched.
        /// </summary>
        private List<string> GetControlRuleNames(List<ActionRule> ruleList)
        {
            List<string> controlNames = new List<string>();

            ruleList?.ForEach(rule =>
            {
                switch (rule)
                {
                    case ControlRule<bool> boolControlRule:
                        controlNames.Add(boolControlRule.ControlName);
                        break;
                    case ControlRule<string> stringControlRule:
                        controlNames.Add(stringControlRule.ControlName);
                        break;
                    case ControlRule<object> objectControlRule:
                        controlNames.Add(objectControlRule.ControlName);
                        break;
                    case ControlRule<List<Guid>> listControlRule:
                        controlNames.Add(listControlRule.ControlName);
                        break;
                    case GroupRule groupRule:
                        controlNames.AddRange(GetControlRuleNames(groupRule.Rules));
                        break;
                }
            });

            return controlNames;
        }
        
        /// <summary>
        /// Rules must be non-null here and in every nested GroupRule, since EvaluateRuleList
        /// iterates them directly.
        /// </summary>
        public bool EvaluateState(ActionData actionData)
        {
            return EvaluateRuleList(actionData.Rules);
        }

        public bool IgnoreFireEvents
        {
            get => _ignoreFireEvent;
            set => _ignoreFireEvent = value;
        }


        private bool EvaluateRuleList(List<ActionRule> actionRuleList)
        {
            List<Tuple<RuleConjunction, bool>> resultList = new List<Tuple<RuleConjunction, bool>>();
            actionRuleList.ForEach(rule =>
            {
                resultList.Add(EvaluateRule(rule));
            });
            return EvaluateRuleResults(resultList);
        }

        private bool EvaluateRuleResults(List<Tuple<RuleConjunction, bool>> resultList)
        {
            // Folds results left to right with AND binding tighter than OR, ignoring the first
            // result's conjunction; an empty or null list is false. Example: A true, B AND false,
            // C OR true gives orList [false, true], that is (A && B) || C, so true.
            if (!(resultList?.Any() ?? false))
            {
                return false;
            }
            
            List<bool> orList = new List<bool>();
            resultList.ForEach(ruleResult =>
            {
                RuleConjunction conjunction = ruleResult.Item1;
                bool currentResult = ruleResult.Item2;
                if (!orList.Any())
                {
                    //First loop or we are starting a new OR check so we add the current result regardless of AND or OR
                    orList.Add(currentResult);
                    return;
                }

                if (conjunction == RuleConjunction.OR)
                {
                    orList.Add(currentResult);
                }
                else
                {
                    //Get the last item in the list and perform an "&" conjunction
                    orList[orList.Count - 1] = orList[orList.Count - 1] && currentResult;
                }
            });

            return orList.Contains(true);
        }

        /// <summary>
        /// A GroupRule has no conjunction of its own, so it borrows its first rule's; any other
        /// ActionRule type counts as a false AND term.
        /// </summary>
        private Tuple<RuleConjunction, bool> EvaluateRule(ActionRule rule)
        {
            ControlRule controlRule = null;

            switch (rule)
            {
                case ControlRule theControlRule:
                    controlRule = theControlRule;
                    break;
                case GroupRule groupRule:
                    return new Tuple<RuleConjunction, bool>(GetFirstConjunction(groupRule.Rules) ,EvaluateRuleList(groupRule.Rules));
                default:
                    return new Tuple<RuleConjunction, bool>(RuleConjunction.AND, false);
            }

            IActionStateControl actionControl = ActionControls.FirstOrDefault(x => x.Name == controlRule.ControlName);
            // Stays true when no control has the rule's name or the control's value type is not
            // bool, string or List<Guid>, so such a rule counts as met.
            bool resultChecker = true;
            switch (actionControl)
            {
                // If the rule's value type differs from the control's, as with a
                // ControlRule<object> built from empty Values, the cast gives null and the
                // operator's empty-list branch decides.
                case IActionStateControl<bool> boolControl:
                    resultChecker = EvaluateOperator(
                        GetCurrentValue(boolControl),
                        (controlRule as ControlRule<bool>)?.Values,
                        controlRule.Operator
                    );
                    break;
                case IActionStateControl<string> stringControl:
                    resultChecker = EvaluateOperator(
                        GetCurrentValue(stringControl),
                        (controlRule as ControlRule<string>)?.Values,
                        controlRule.Operator
                    );
                    break;
                case IActionStateControl<List<Guid>> listControl:
                    resultChecker = EvaluateOperator(
                        GetCurrentValue(listControl),
                        (controlRule as ControlRule<List<Guid>>)?.Values,
                        controlRule.Operator
                    );
                    break;
            }

            return new Tuple<RuleConjunction, bool>(controlRule.Conjunction, resultChecker);
        }

        /// <summary>
        /// Hidden or disabled controls are evaluated at their DefaultValue, so a value left in a
        /// control not in effect does not drive other rules.
        /// </summary>
        private T GetCurrentValue<T>(IActionStateControl<T> actionControl)
        {
            if (!actionControl.Visible || actionControl.Disabled)
            {
                return actionControl.DefaultValue;
            }
            
            return actionControl.CurrentValue;
        }

        /// <summary>
        /// Null or empty lists and unknown rule types give AND; nested groups are searched down
        /// their first rules.
        /// </summary>
        private RuleConjunction GetFirstConjunction(List<ActionRule> rules)
        {
            ActionRule firstRule = rules?.FirstOrDefault();

            if (firstRule == null)
            {
                return RuleConjunction.AND;
            }
            switch (firstRule)
            {
                case ControlRule controlRule:
                    return controlRule.Conjunction;
                case GroupRule groupRule:
                    return GetFirstConjunction(groupRule.Rules);
            }
            
            return RuleConjunction.AND;
        }

        /// <summary>
        /// Only Equals and NotEquals are evaluated; every other operator returns false. With no
        /// expected values, Equals tests the value for emptiness through IsEmptyValue and NotEquals
        /// tests the reverse.
        /// </summary>
        private bool EvaluateOperator<T>(T value, List<T> expectedValues, RuleOperator ruleOperator)
        {
            switch (ruleOperator)
            {
                case RuleOperator.Equals:
                    if (expectedValues == null || !expectedValues.Any())
                    {
                        return IsEmptyValue(value);
                    }
                    // Equals holds when any expected value matches, NotEquals when none does.
                    // Example: expected ["A","B"] and value "B" give Equals true, NotEquals false.
                    return expectedValues.Any(expected => ValuesEqual(expected, value));
                case RuleOperator.NotEquals:
                    if (expectedValues == null || !expectedValues.Any())
                    {
                        return !IsEmptyValue(value);
                    }
                    return !expectedValues.Any(expected => ValuesEqual(expected, value));
                default:
                    return false;
            }
        }

        /// <summary>
        /// Guid lists are compared element by element in order, so [g1, g2] and [g2, g1] differ;
        /// anything else uses the type's default equality, which for strings is case-sensitive.
        /// </summary>
        private static bool ValuesEqual<T>(T expected, T value)
        {
            if (expected is List<Guid> expectedList && value is List<Guid> valueList)
            {
                return expectedList.SequenceEqual(valueList);
            }
            return EqualityComparer<T>.Default.Equals(expected, value);
        }

        public void Dispose()
        {
            // Disposing the subscription first keeps a pending throttled batch from reaching
            // ValueChangeEvent when the subject completes; both fields are null in configuration
            // mode.
            subscription?.Dispose();
            fireEventSubject?.OnCompleted();
        }
    }
}
