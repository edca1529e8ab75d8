// Stand-in for the DTM framework's ResourceToken (SydaRio.DtmManager.Globalization), written from its callers.
using System;
using System.Runtime.Serialization;

namespace SydaRio.DtmManager.Globalization
{
    /// <summary>
    /// A text for the user: either an untranslated constant or a key into the resources of a module.
    /// </summary>
    [DataContract]
    public class ResourceToken : IEquatable<ResourceToken>
    {
        /// <summary>Creates a constant (untranslated) text.</summary>
        public ResourceToken(string constantValue)
        {
            ConstantValue = constantValue;
        }

        /// <summary>Creates a translatable token: <paramref name="token"/> is looked up in the resources of <paramref name="resourceNamespace"/>.</summary>
        public ResourceToken(string resourceNamespace, string token)
        {
            ResourceNamespace = resourceNamespace;
            Token = token;
        }

        /// <summary>The untranslated text, or null for a translatable token.</summary>
        [DataMember]
        public string ConstantValue { get; private set; }

        /// <summary>The module whose resources translate <see cref="Token"/>.</summary>
        [DataMember]
        public string ResourceNamespace { get; private set; }

        /// <summary>The resource key, or null for a constant.</summary>
        [DataMember]
        public string Token { get; private set; }

        /// <summary>True if this is an untranslated constant.</summary>
        public bool IsConstant => Token == null;

        /// <summary>The constant, or the key when not translated.</summary>
        public override string ToString() => IsConstant ? ConstantValue ?? string.Empty : Token;

        /// <inheritdoc />
        public bool Equals(ResourceToken other) =>
            other != null && other.ConstantValue == ConstantValue && other.ResourceNamespace == ResourceNamespace && other.Token == Token;

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as ResourceToken);

        /// <inheritdoc />
        public override int GetHashCode() => (ConstantValue ?? string.Empty).GetHashCode() ^ (Token ?? string.Empty).GetHashCode();
    }
}
