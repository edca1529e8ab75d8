// Stand-in for the DTM framework's offline and online parameter models (SydaRio.DtmManager.Parameter).
using System;
using System.Collections.Generic;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter.Types;

namespace SydaRio.DtmManager.Parameter
{
    /// <summary>The offline parameter model (values for the project data set).</summary>
    public class OfflineParameterModel : ParameterModelCore
    {
        /// <summary>Adds a float parameter and returns it.</summary>
        public FloatOfflineParameter AddFloatParameter(string id, ResourceToken label, float defaultValue, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new FloatOfflineParameter(id, label, defaultValue, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }

        /// <summary>Adds a int parameter and returns it.</summary>
        public IntOfflineParameter AddIntParameter(string id, ResourceToken label, int defaultValue, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new IntOfflineParameter(id, label, defaultValue, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }

        /// <summary>Adds a long parameter and returns it.</summary>
        public LongOfflineParameter AddLongParameter(string id, ResourceToken label, long defaultValue, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new LongOfflineParameter(id, label, defaultValue, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }

        /// <summary>Adds a byte parameter and returns it.</summary>
        public ByteOfflineParameter AddByteParameter(string id, ResourceToken label, byte defaultValue, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new ByteOfflineParameter(id, label, defaultValue, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }

        /// <summary>Adds a bool parameter and returns it.</summary>
        public BoolOfflineParameter AddBoolParameter(string id, ResourceToken label, bool defaultValue, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new BoolOfflineParameter(id, label, defaultValue, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }

        /// <summary>Adds a string parameter and returns it.</summary>
        public StringOfflineParameter AddStringParameter(string id, ResourceToken label, string defaultValue, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new StringOfflineParameter(id, label, defaultValue, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }

        /// <summary>Adds a DateTime parameter and returns it.</summary>
        public DateTimeOfflineParameter AddDateTimeParameter(string id, ResourceToken label, DateTime defaultValue, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new DateTimeOfflineParameter(id, label, defaultValue, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }

        /// <summary>Adds a enumeration parameter and returns it.</summary>
        public EnumerationOfflineParameter AddEnumParameter(string id, ResourceToken label, IList<EnumerationEntry> entries, EnumerationEntry defaultEntry, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new EnumerationOfflineParameter(id, label, entries, defaultEntry, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }
    }

    /// <summary>The online parameter model (values for the device).</summary>
    public class OnlineParameterModel : ParameterModelCore
    {
        /// <summary>Adds a float parameter and returns it.</summary>
        public FloatOnlineParameter AddFloatParameter(string id, ResourceToken label, float defaultValue, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new FloatOnlineParameter(id, label, defaultValue, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }

        /// <summary>Adds a int parameter and returns it.</summary>
        public IntOnlineParameter AddIntParameter(string id, ResourceToken label, int defaultValue, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new IntOnlineParameter(id, label, defaultValue, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }

        /// <summary>Adds a long parameter and returns it.</summary>
        public LongOnlineParameter AddLongParameter(string id, ResourceToken label, long defaultValue, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new LongOnlineParameter(id, label, defaultValue, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }

        /// <summary>Adds a byte parameter and returns it.</summary>
        public ByteOnlineParameter AddByteParameter(string id, ResourceToken label, byte defaultValue, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new ByteOnlineParameter(id, label, defaultValue, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }

        /// <summary>Adds a bool parameter and returns it.</summary>
        public BoolOnlineParameter AddBoolParameter(string id, ResourceToken label, bool defaultValue, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new BoolOnlineParameter(id, label, defaultValue, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }

        /// <summary>Adds a string parameter and returns it.</summary>
        public StringOnlineParameter AddStringParameter(string id, ResourceToken label, string defaultValue, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new StringOnlineParameter(id, label, defaultValue, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }

        /// <summary>Adds a DateTime parameter and returns it.</summary>
        public DateTimeOnlineParameter AddDateTimeParameter(string id, ResourceToken label, DateTime defaultValue, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new DateTimeOnlineParameter(id, label, defaultValue, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }

        /// <summary>Adds a enumeration parameter and returns it.</summary>
        public EnumerationOnlineParameter AddEnumParameter(string id, ResourceToken label, IList<EnumerationEntry> entries, EnumerationEntry defaultEntry, ResourceToken unit,
            bool isEditable = true, bool isReadable = true, bool isWritable = true, bool isPersistent = true, bool isDynamic = false)
        {
            return AddParameter(new EnumerationOnlineParameter(id, label, entries, defaultEntry, unit), isEditable, isReadable, isWritable, isPersistent, isDynamic);
        }
    }
}
