// Stand-in for the DTM framework's translation services (SydaRio.DtmManager.Globalization), written from their callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace SydaRio.DtmManager.Globalization
{
    /// <summary>Translates resource tokens into text.</summary>
    public interface IResourceProvider
    {
        /// <summary>Translates the token for the current UI culture.</summary>
        string TranslateToken(ResourceToken token);

        /// <summary>Translates the token for the given culture.</summary>
        string TranslateToken(ResourceToken token, CultureInfo culture);
    }

    /// <summary>Translates the keys of one module through the static ResourceManager of a resx designer class.</summary>
    public class ResXResourceTranslator
    {
        private readonly ResourceManager _resourceManager;

        /// <summary>Creates a translator for <paramref name="resourceNamespace"/> reading from <paramref name="resourceType"/>'s ResourceManager.</summary>
        public ResXResourceTranslator(string resourceNamespace, Type resourceType)
        {
            ResourceNamespace = resourceNamespace ?? string.Empty;
            ResourceType = resourceType ?? throw new ArgumentNullException(nameof(resourceType));
            PropertyInfo property = resourceType.GetProperty("ResourceManager",
                BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            _resourceManager = property?.GetValue(null, null) as ResourceManager
                ?? new ResourceManager(resourceType);
        }

        /// <summary>The module this translator serves.</summary>
        public string ResourceNamespace { get; }

        /// <summary>The resx designer class.</summary>
        public Type ResourceType { get; }

        /// <summary>Returns the text for <paramref name="key"/>, or null when the resources do not hold it.</summary>
        public string Translate(string key, CultureInfo culture)
        {
            if (key == null)
            {
                return null;
            }
            try
            {
                return _resourceManager.GetString(key, culture);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }
    }

    /// <summary>Holds the registered translators and translates tokens with them.</summary>
    public class ResourceProvider : IResourceProvider
    {
        private readonly List<ResXResourceTranslator> _translators = new List<ResXResourceTranslator>();

        /// <summary>Adds a translator; later lookups try translators in registration order.</summary>
        public void RegisterTranslator(ResXResourceTranslator translator)
        {
            if (translator == null)
            {
                throw new ArgumentNullException(nameof(translator));
            }
            lock (_translators)
            {
                _translators.Add(translator);
            }
        }

        /// <inheritdoc />
        public string TranslateToken(ResourceToken token) => TranslateToken(token, CultureInfo.CurrentUICulture);

        /// <inheritdoc />
        public string TranslateToken(ResourceToken token, CultureInfo culture)
        {
            if (token == null)
            {
                return string.Empty;
            }
            if (token.IsConstant)
            {
                return token.ConstantValue ?? string.Empty;
            }
            ResXResourceTranslator[] translators;
            lock (_translators)
            {
                translators = _translators.ToArray();
            }
            string module = token.ResourceNamespace ?? string.Empty;
            // The token's own module first, then any other module as a fallback.
            foreach (bool ownModule in new[] { true, false })
            {
                foreach (ResXResourceTranslator translator in translators)
                {
                    if ((translator.ResourceNamespace == module) == ownModule)
                    {
                        string text = translator.Translate(token.Token, culture ?? CultureInfo.CurrentUICulture);
                        if (text != null)
                        {
                            return text;
                        }
                    }
                }
            }
            return token.Token;
        }
    }

    /// <summary>A language chosen by the user.</summary>
    public class LanguageSelection
    {
        /// <summary>Creates a selection of <paramref name="culture"/>.</summary>
        public LanguageSelection(CultureInfo culture)
        {
            Culture = culture;
        }

        /// <summary>The chosen culture.</summary>
        public CultureInfo Culture { get; }

        /// <inheritdoc />
        public override string ToString() => Culture?.NativeName ?? string.Empty;
    }
}
