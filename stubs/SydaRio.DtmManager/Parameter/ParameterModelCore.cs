// Stand-in for the DTM framework's parameter store (SydaRio.DtmManager.Parameter): models, groups, working copies.
using System;
using System.Collections.Generic;
using System.Linq;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using SydaRio.DtmManager.Parameter.Rules;
using SydaRio.DtmManager.Parameter.Types;

namespace SydaRio.DtmManager.Parameter
{
    /// <summary>Well-known property ids of parameters.</summary>
    public enum ParameterPropertyId : ushort
    {
        /// <summary>Label (ResourceToken).</summary>
        Label = ParameterBase.LabelPropertyId,
        /// <summary>Unit (ResourceToken).</summary>
        Unit = ParameterBase.UnitPropertyId,
        /// <summary>Value not confirmed by the device (bool).</summary>
        DataUncertain = ParameterBase.InsecurePropertyId,
        /// <summary>Validation error (ResourceToken).</summary>
        ValidationError = ParameterBase.ValidationErrorPropertyId,
        /// <summary>Error information of the last device access (string).</summary>
        ErrorInfo = ParameterBase.ErrorInfoPropertyId,
        /// <summary>Value.</summary>
        Value = ParameterBase.ValuePropertyId
    }

    /// <summary>A group of parameters.</summary>
    public class ParameterGroup
    {
        /// <summary>Creates a group.</summary>
        public ParameterGroup(ResourceToken label)
        {
            Label = label;
        }

        /// <summary>The group label.</summary>
        public ResourceToken Label { get; set; }
    }

    /// <summary>An editable copy of a parameter model: reads through to the model until a parameter is changed.</summary>
    public interface IWorkingCopy
    {
        /// <summary>The parameters of the copy.</summary>
        IParameterAccess ParameterAccess { get; }

        /// <summary>True if any parameter value differs from the model.</summary>
        bool IsDirty { get; }

        /// <summary>Drops all changes of the copy.</summary>
        void UndoChanges();

        /// <summary>Writes all changes of the copy into the model (the model's rules run) and clears them.</summary>
        void ApplyChanges();
    }

    /// <summary>Base of the offline and online parameter models.</summary>
    public abstract class ParameterModelCore
    {
        private readonly List<ReferenceRule> _rules = new List<ReferenceRule>();
        private readonly ParameterContainer _container;

        /// <summary>Creates an empty model.</summary>
        protected ParameterModelCore()
        {
            _container = new ParameterContainer(_rules, new object());
            _container.PropertyChanged += info => ParameterPropertyChanged?.Invoke(this, info);
            DefaultParameterGroup = new ParameterGroup(new ResourceToken(string.Empty));
        }

        /// <summary>Raised after any property of a model parameter changed.</summary>
        public event EventHandler<PropertyChangedInfo> ParameterPropertyChanged;

        /// <summary>The parameters of the model (also an <see cref="IParameterBrowser"/>).</summary>
        public IParameterAccess ParameterAccess => _container;

        /// <summary>The group new parameters belong to.</summary>
        protected ParameterGroup DefaultParameterGroup { get; }

        /// <summary>Creates an untranslated text.</summary>
        protected ResourceToken C(string constant) => new ResourceToken(constant);

        /// <summary>Creates a working copy over the model.</summary>
        public IWorkingCopy CreateWorkingCopy()
        {
            lock (_container.SyncRoot)
            {
                var copy = new ParameterContainer(_rules, _container.SyncRoot);
                foreach (ParameterBase parameter in _container.Parameters)
                {
                    copy.Add(parameter.CreateWorkingCopyParameter());
                }
                return new WorkingCopy(copy);
            }
        }

        /// <summary>Sets every parameter to the default it was added with, then runs every rule once.</summary>
        public void ApplyDefaultValues()
        {
            foreach (ParameterBase parameter in _container.Parameters.ToArray())
            {
                parameter.SetValue(parameter.DefaultValue);
            }
            _container.RunAllRules();
        }

        /// <summary>
        /// Adds a rule: whenever property <paramref name="sourcePropertyId"/> of <paramref name="sourceParameterId"/> changes,
        /// <paramref name="callback"/> is called for <paramref name="targetParameterId"/> with <paramref name="arg"/>.
        /// </summary>
        public void AddReferenceRule(string sourceParameterId, ushort sourcePropertyId, string targetParameterId, ushort targetPropertyId,
            ReferenceRuleCallback callback, object arg = null)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            lock (_container.SyncRoot)
            {
                _rules.Add(new ReferenceRule
                {
                    SourceId = sourceParameterId,
                    SourcePropertyId = sourcePropertyId,
                    TargetId = targetParameterId,
                    TargetPropertyId = targetPropertyId,
                    Callback = callback,
                    State = arg
                });
            }
        }

        /// <summary>Adds a rule from the value of the source to the value of the target.</summary>
        public void AddReferenceRule(string sourceParameterId, BaseValueType sourceValueType, string targetParameterId, BaseValueType targetValueType,
            ReferenceRuleCallback callback, object arg = null)
        {
            AddReferenceRule(sourceParameterId, ParameterBase.ValuePropertyId, targetParameterId, ParameterBase.ValuePropertyId, callback, arg);
        }

        /// <summary>Registers a parameter and returns it.</summary>
        protected T AddParameter<T>(T parameter, bool isEditable, bool isReadable, bool isWritable, bool isPersistent, bool isDynamic)
            where T : ParameterBase
        {
            parameter.IsEditable = isEditable;
            parameter.IsReadable = isReadable;
            parameter.IsWritable = isWritable;
            parameter.IsPersistent = isPersistent;
            parameter.IsDynamic = isDynamic;
            parameter.Group = DefaultParameterGroup;
            _container.Add(parameter);
            return parameter;
        }

        private sealed class WorkingCopy : IWorkingCopy
        {
            private readonly ParameterContainer _copy;

            public WorkingCopy(ParameterContainer copy)
            {
                _copy = copy;
            }

            public IParameterAccess ParameterAccess => _copy;

            public bool IsDirty => _copy.Parameters.Any(p => p.IsDirty);

            public void UndoChanges()
            {
                lock (_copy.SyncRoot)
                {
                    foreach (ParameterBase parameter in _copy.Parameters)
                    {
                        parameter.ResetToOrigin();
                    }
                }
            }

            public void ApplyChanges()
            {
                lock (_copy.SyncRoot)
                {
                    foreach (ParameterBase parameter in _copy.Parameters)
                    {
                        ParameterBase origin = parameter.Origin;
                        foreach (KeyValuePair<ushort, object> property in parameter.LocalProperties.ToArray())
                        {
                            origin.SetProperty(property.Key, property.Value);
                        }
                        origin.IsValid = parameter.IsValid;
                        origin.Visible = parameter.Visible;
                    }
                    foreach (ParameterBase parameter in _copy.Parameters)
                    {
                        parameter.ResetToOrigin();
                    }
                }
            }
        }
    }
}
