// Stand-in for I2 Localization's LocalizationManager (I2.Loc): no term table, a term translates to itself.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        const string DefaultLanguageCode = "en";

        public static readonly List<string> LanguageCodes = new List<string> { DefaultLanguageCode };
        static string _currentLanguageCode = DefaultLanguageCode;

        static LocalizationManager()
        {
            Engine.Resetting += () =>
            {
                LanguageCodes.Clear();
                LanguageCodes.Add(DefaultLanguageCode);
                _currentLanguageCode = DefaultLanguageCode;
            };
        }

        public static string CurrentLanguageCode
        {
            get => _currentLanguageCode;
            set { if (LanguageCodes.Contains(value)) _currentLanguageCode = value; }
        }

        public static List<string> GetAllLanguagesCode() => new List<string>(LanguageCodes);

        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            // The term comes back unchanged and the other arguments are ignored, whereas I2 looks
            // terms up in its language sources.
            return Term;
        }
    }
}
