/*
 * Loads localized strings once from an embedded XML resource into a static field, then answers
 * lookups by resource key. A lookup finds the resource by exact key, then looks for a culture
 * entry whose key equals the requested culture name. If there is no such entry, it falls back to
 * the resource's own value. An unknown key gives an empty string.
 */
namespace GalleRex.Resources.Utils
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.IO;
    using System.Xml.Serialization;
    using System.Globalization;
    using System.Text.RegularExpressions;

    public class LocalizationManager
    {
        private static readonly Localization Localization;

        public static CultureInfo CurrentUICulture { get; set; }

        /// <summary>
        /// Runs before the class is first used. Any exception here makes every later use fail with
        /// TypeInitializationException, so a missing or malformed Localizations.xml stops all
        /// lookups.
        /// </summary>
        static LocalizationManager()
        {
            var assembly = Assembly.GetExecutingAssembly();

            // Takes the first embedded resource whose name contains Localizations.xml anywhere, so
            // any namespace prefix in the name is ignored.
            var localizationXml =
                assembly.GetManifestResourceNames().FirstOrDefault(x => x.Contains("Localizations.xml"));

            if (localizationXml == null)
                throw new ArgumentNullException("localizationXml");

            var serializer = new XmlSerializer(typeof(GalleRex.Resources.Utils.Localization));

            using (var file = assembly.GetManifestResourceStream(localizationXml))
            using (var textReader = new StreamReader(file))
            {
                try
                {
                    Localization = (GalleRex.Resources.Utils.Localization)serializer.Deserialize(textReader);
                }
                catch (Exception exc)
                {
                    App.log.Error(exc);
                    throw new ApplicationException(exc.Message);
                }

                if (Localization == null)
                    throw new ArgumentNullException("localizations");
            }
        }

        public static string GetResourceText(string culture, string resourceKey)
        {
            var resource = Localization.Resource.FirstOrDefault(x => x.Key == resourceKey);

            if (resource == null)
                return string.Empty;

            var cul = resource.Culture.FirstOrDefault(x => x.Key == culture);

            return cul == null ? resource.Value : cul.Value;
        }

        public static string GetResourceText(string resourceKey)
        {
            var resource = Localization.Resource.FirstOrDefault(x => x.Key == resourceKey);

            if (resource == null)
                return string.Empty;

            // CurrentUICulture must be set before this overload is called, because its Name is
            // read here.
            var cul = resource.Culture.FirstOrDefault(x => x.Key == CurrentUICulture.Name);

            var value = cul != null ? cul.Value : resource.Value;

            // Unlike the two-argument overload, this expands escape sequences, so a stored \n
            // becomes a real line break.
            return Regex.Unescape(value);
        }
    }
}
