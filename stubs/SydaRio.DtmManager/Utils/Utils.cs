// Stand-in for the DTM framework's helpers of SydaRio.DtmManager.Utils (communication error text, DataContract known types), written from their callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using Fdt.Communication;

namespace SydaRio.DtmManager.Utils
{
    /// <summary>
    /// Turns communication errors into message text.
    /// </summary>
    public static class CommunicationErrorMessageCreator
    {
        /// <summary>
        /// Gets the message of a communication error.
        /// </summary>
        /// <param name="error">The error; null gives an empty text.</param>
        /// <returns>The message.</returns>
        public static string GetErrorMessage(CommunicationError error)
        {
            if (error == null)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(error.Description))
            {
                return "Communication error " + error.ErrorCode;
            }

            return string.IsNullOrEmpty(error.ErrorCode)
                ? error.Description
                : "Communication error " + error.ErrorCode + ": " + error.Description;
        }
    }

    /// <summary>
    /// Finds the types a DataContractSerializer must know to serialise an object graph.
    /// </summary>
    public static class KnownTypesAnalyzer
    {
        private const int MaximumDepth = 16;

        /// <summary>
        /// Gets the runtime types of all objects reachable from <paramref name="obj"/> through
        /// public properties and collection items.
        /// </summary>
        /// <param name="obj">The root object.</param>
        /// <returns>The types (no primitives, strings or arrays of them).</returns>
        public static IEnumerable<Type> GetKnownTypes(object obj)
        {
            var types = new HashSet<Type>();
            var visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
            Collect(obj, types, visited, 0);
            return types;
        }

        private static void Collect(object value, HashSet<Type> types, HashSet<object> visited, int depth)
        {
            if (value == null || depth > MaximumDepth)
            {
                return;
            }

            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || value is DateTime
                || value is Guid || value is TimeSpan || value is BitArray)
            {
                return;
            }

            if (!type.IsValueType && !visited.Add(value))
            {
                return;
            }

            types.Add(type);

            var enumerable = value as IEnumerable;
            if (enumerable != null)
            {
                foreach (object item in enumerable)
                {
                    Collect(item, types, visited, depth + 1);
                }

                if (type.IsArray)
                {
                    return;
                }
            }

            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                object propertyValue;
                try
                {
                    propertyValue = property.GetValue(value, null);
                }
                catch (TargetInvocationException)
                {
                    continue;
                }

                Collect(propertyValue, types, visited, depth + 1);
            }
        }

        private sealed class ReferenceEqualityComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
