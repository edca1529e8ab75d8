// Stand-in for the DTM framework's typed offline and online parameter classes (SydaRio.DtmManager.Parameter.Types).
using System;
using System.Collections.Generic;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter.Interfaces.Base;

namespace SydaRio.DtmManager.Parameter.Types
{
    /// <summary>A float parameter of an offline parameter model.</summary>
    public class FloatOfflineParameter : NumericParameter<float>
    {
        /// <summary>Creates the parameter.</summary>
        public FloatOfflineParameter(string id, ResourceToken label, float defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit, float.MinValue, float.MaxValue)
        {
        }
    }

    /// <summary>A int parameter of an offline parameter model.</summary>
    public class IntOfflineParameter : NumericParameter<int>
    {
        /// <summary>Creates the parameter.</summary>
        public IntOfflineParameter(string id, ResourceToken label, int defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit, int.MinValue, int.MaxValue)
        {
        }
    }

    /// <summary>A long parameter of an offline parameter model.</summary>
    public class LongOfflineParameter : NumericParameter<long>
    {
        /// <summary>Creates the parameter.</summary>
        public LongOfflineParameter(string id, ResourceToken label, long defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit, long.MinValue, long.MaxValue)
        {
        }
    }

    /// <summary>A byte parameter of an offline parameter model.</summary>
    public class ByteOfflineParameter : NumericParameter<byte>
    {
        /// <summary>Creates the parameter.</summary>
        public ByteOfflineParameter(string id, ResourceToken label, byte defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit, byte.MinValue, byte.MaxValue)
        {
        }
    }

    /// <summary>A bool parameter of an offline parameter model.</summary>
    public class BoolOfflineParameter : ParameterBase<bool>
    {
        /// <summary>Creates the parameter.</summary>
        public BoolOfflineParameter(string id, ResourceToken label, bool defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit)
        {
        }
    }

    /// <summary>A string parameter of an offline parameter model.</summary>
    public class StringOfflineParameter : StringParameter
    {
        /// <summary>Creates the parameter.</summary>
        public StringOfflineParameter(string id, ResourceToken label, string defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit)
        {
        }
    }

    /// <summary>A DateTime parameter of an offline parameter model.</summary>
    public class DateTimeOfflineParameter : ParameterBase<DateTime>
    {
        /// <summary>Creates the parameter.</summary>
        public DateTimeOfflineParameter(string id, ResourceToken label, DateTime defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit)
        {
        }
    }

    /// <summary>An enumeration parameter of an offline parameter model.</summary>
    public class EnumerationOfflineParameter : EnumerationParameter
    {
        /// <summary>Creates the parameter.</summary>
        public EnumerationOfflineParameter(string id, ResourceToken label, IList<EnumerationEntry> entries, EnumerationEntry defaultEntry, ResourceToken unit)
            : base(id, label, entries, defaultEntry, unit)
        {
        }
    }

    /// <summary>A float parameter of an online parameter model.</summary>
    public class FloatOnlineParameter : NumericParameter<float>, IOnlineProperties
    {
        /// <summary>Creates the parameter.</summary>
        public FloatOnlineParameter(string id, ResourceToken label, float defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit, float.MinValue, float.MaxValue)
        {
        }
    }

    /// <summary>A int parameter of an online parameter model.</summary>
    public class IntOnlineParameter : NumericParameter<int>, IOnlineProperties
    {
        /// <summary>Creates the parameter.</summary>
        public IntOnlineParameter(string id, ResourceToken label, int defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit, int.MinValue, int.MaxValue)
        {
        }
    }

    /// <summary>A long parameter of an online parameter model.</summary>
    public class LongOnlineParameter : NumericParameter<long>, IOnlineProperties
    {
        /// <summary>Creates the parameter.</summary>
        public LongOnlineParameter(string id, ResourceToken label, long defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit, long.MinValue, long.MaxValue)
        {
        }
    }

    /// <summary>A byte parameter of an online parameter model.</summary>
    public class ByteOnlineParameter : NumericParameter<byte>, IOnlineProperties
    {
        /// <summary>Creates the parameter.</summary>
        public ByteOnlineParameter(string id, ResourceToken label, byte defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit, byte.MinValue, byte.MaxValue)
        {
        }
    }

    /// <summary>A bool parameter of an online parameter model.</summary>
    public class BoolOnlineParameter : ParameterBase<bool>, IOnlineProperties
    {
        /// <summary>Creates the parameter.</summary>
        public BoolOnlineParameter(string id, ResourceToken label, bool defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit)
        {
        }
    }

    /// <summary>A string parameter of an online parameter model.</summary>
    public class StringOnlineParameter : StringParameter, IOnlineProperties
    {
        /// <summary>Creates the parameter.</summary>
        public StringOnlineParameter(string id, ResourceToken label, string defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit)
        {
        }
    }

    /// <summary>A DateTime parameter of an online parameter model.</summary>
    public class DateTimeOnlineParameter : ParameterBase<DateTime>, IOnlineProperties
    {
        /// <summary>Creates the parameter.</summary>
        public DateTimeOnlineParameter(string id, ResourceToken label, DateTime defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit)
        {
        }
    }

    /// <summary>An enumeration parameter of an online parameter model.</summary>
    public class EnumerationOnlineParameter : EnumerationParameter, IOnlineProperties
    {
        /// <summary>Creates the parameter.</summary>
        public EnumerationOnlineParameter(string id, ResourceToken label, IList<EnumerationEntry> entries, EnumerationEntry defaultEntry, ResourceToken unit)
            : base(id, label, entries, defaultEntry, unit)
        {
        }
    }
}
