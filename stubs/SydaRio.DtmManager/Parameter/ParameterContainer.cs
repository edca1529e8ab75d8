// Stand-in for the DTM framework's parameter store internals (SydaRio.DtmManager.Parameter): parameters, rules and their firing.
using System;
using System.Collections.Generic;
using System.Linq;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using SydaRio.DtmManager.Parameter.Rules;
using SydaRio.DtmManager.Parameter.Types;

namespace SydaRio.DtmManager.Parameter
{
    /// <summary>A registered reference rule.</summary>
    internal sealed class ReferenceRule
    {
        public string SourceId;
        public ushort SourcePropertyId;
        public string TargetId;
        public ushort TargetPropertyId;
        public ReferenceRuleCallback Callback;
        public object State;
    }

    /// <summary>
    /// The parameters of a model or of one of its working copies, with the model's rules. Setting a property of a
    /// parameter runs every rule whose source is that property, within the same container; while they run, rules
    /// that would write back into that source property do not fire.
    /// </summary>
    internal sealed class ParameterContainer : IParameterAccess, IParameterBrowser
    {
        private readonly List<ParameterBase> _parameters = new List<ParameterBase>();
        private readonly Dictionary<string, ParameterBase> _byId = new Dictionary<string, ParameterBase>();
        private readonly List<ReferenceRule> _rules;
        private readonly HashSet<ReferenceRule> _running = new HashSet<ReferenceRule>();
        // Source properties whose rules are running; a rule that would write back into one of them does not fire.
        private readonly List<KeyValuePair<string, ushort>> _propagating = new List<KeyValuePair<string, ushort>>();

        public ParameterContainer(List<ReferenceRule> rules, object syncRoot)
        {
            _rules = rules;
            SyncRoot = syncRoot;
        }

        /// <summary>Lock shared by a model and its working copies.</summary>
        public object SyncRoot { get; }

        /// <summary>Raised after a property of a parameter of this container changed.</summary>
        public event Action<PropertyChangedInfo> PropertyChanged;

        public IReadOnlyList<ParameterBase> Parameters => _parameters;

        public void Add(ParameterBase parameter)
        {
            lock (SyncRoot)
            {
                if (_byId.ContainsKey(parameter.Id))
                {
                    throw new ArgumentException("A parameter with id '" + parameter.Id + "' already exists.", nameof(parameter));
                }
                parameter.Container = this;
                _parameters.Add(parameter);
                _byId.Add(parameter.Id, parameter);
            }
        }

        public IParameter GetParameter(string id)
        {
            lock (SyncRoot)
            {
                return id != null && _byId.TryGetValue(id, out ParameterBase parameter) ? parameter : null;
            }
        }

        public IParameter[] AllParameters
        {
            get
            {
                lock (SyncRoot)
                {
                    return _parameters.ToArray<IParameter>();
                }
            }
        }

        /// <summary>Runs the rules whose source property changed, then tells the listeners.</summary>
        public void OnPropertyChanged(ParameterBase parameter, ushort propertyId, object oldValue, object newValue)
        {
            var info = new PropertyChangedInfo(parameter, propertyId, oldValue, newValue);
            lock (SyncRoot)
            {
                ReferenceRule[] rules = _rules.Where(r => r.SourceId == parameter.Id && r.SourcePropertyId == propertyId).ToArray();
                var source = new KeyValuePair<string, ushort>(parameter.Id, propertyId);
                _propagating.Add(source);
                try
                {
                    // All rules of the source run, each reading the source's new value; the write-back rules that
                    // their target updates would trigger into this source are skipped (see Run).
                    foreach (ReferenceRule rule in rules)
                    {
                        Run(rule, info);
                    }
                }
                finally
                {
                    _propagating.Remove(source);
                }
            }
            PropertyChanged?.Invoke(info);
        }

        /// <summary>Runs every rule once, in registration order (start-up).</summary>
        public void RunAllRules()
        {
            ReferenceRule[] rules;
            lock (SyncRoot)
            {
                rules = _rules.ToArray();
            }
            foreach (ReferenceRule rule in rules)
            {
                var source = GetParameter(rule.SourceId);
                object value = source != null && source.HasProperty(rule.SourcePropertyId) ? source.GetProperty<object>(rule.SourcePropertyId) : null;
                var key = new KeyValuePair<string, ushort>(rule.SourceId, rule.SourcePropertyId);
                lock (SyncRoot)
                {
                    _propagating.Add(key);
                    try
                    {
                        Run(rule, new PropertyChangedInfo(source, rule.SourcePropertyId, value, value));
                    }
                    finally
                    {
                        _propagating.Remove(key);
                    }
                }
            }
        }

        private void Run(ReferenceRule rule, PropertyChangedInfo info)
        {
            IParameter target = GetParameter(rule.TargetId);
            if (target == null)
            {
                return;
            }
            lock (SyncRoot)
            {
                // A rule does not re-enter itself through the changes it makes, and does not write back into a
                // source whose rules are still running (that source already holds the value being propagated).
                if (_propagating.Contains(new KeyValuePair<string, ushort>(rule.TargetId, rule.TargetPropertyId)) || !_running.Add(rule))
                {
                    return;
                }
                try
                {
                    List<IParameter> referencing = new List<IParameter>();
                    foreach (ReferenceRule r in _rules)
                    {
                        if (r.TargetId == rule.TargetId)
                        {
                            IParameter source = GetParameter(r.SourceId);
                            if (source != null && !referencing.Contains(source))
                            {
                                referencing.Add(source);
                            }
                        }
                    }
                    rule.Callback(info, referencing, target, rule.TargetPropertyId, rule.State);
                }
                catch (Exception e)
                {
                    // A failing rule (e.g. a source value without an enumeration entry) leaves its target as it is;
                    // the value that was set stays set and the other rules still run.
                    System.Diagnostics.Trace.TraceWarning("Reference rule {0} -> {1} failed: {2}", rule.SourceId, rule.TargetId, e.Message);
                }
                finally
                {
                    _running.Remove(rule);
                }
            }
        }
    }
}
