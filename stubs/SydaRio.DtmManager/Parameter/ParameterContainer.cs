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
    /// parameter runs every rule whose source is that property, within the same container.
    /// </summary>
    internal sealed class ParameterContainer : IParameterAccess, IParameterBrowser
    {
        private readonly List<ParameterBase> _parameters = new List<ParameterBase>();
        private readonly Dictionary<string, ParameterBase> _byId = new Dictionary<string, ParameterBase>();
        private readonly List<ReferenceRule> _rules;
        private readonly HashSet<ReferenceRule> _running = new HashSet<ReferenceRule>();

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
            ReferenceRule[] rules;
            lock (SyncRoot)
            {
                rules = _rules.Where(r => r.SourceId == parameter.Id && r.SourcePropertyId == propertyId).ToArray();
            }
            foreach (ReferenceRule rule in rules)
            {
                Run(rule, info);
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
                Run(rule, new PropertyChangedInfo(source, rule.SourcePropertyId, value, value));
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
                // A rule does not re-enter itself through the changes it makes.
                if (!_running.Add(rule))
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
                finally
                {
                    _running.Remove(rule);
                }
            }
        }
    }
}
