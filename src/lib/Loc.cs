/*
 * Chooses one supported UI language from the device locale, downloads that language's translation
 * file, parses it into an id-to-text dictionary and answers lookups from it. The usual order is
 * Initialise, then optionally StoreOfflineTranslations so lookups work before the download, then
 * Load. Load's completion handler asks the caller's callback whether to use the file, then fires
 * OnLoadSuccess or OnLoadFailure. T returns the passed English text for English or unsupported
 * languages. Otherwise it returns the dictionary entry with newline and argument substitution. All
 * state is static and shared.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using System.Text.RegularExpressions;
using lib.utils;

namespace lib
{
    namespace locale
    {

        public static class Loc
        {
            public delegate void LocLoadResultHandler();

            /// <summary>
            /// Receives the download outcome and message. Returning true makes the handler parse
            /// and use the file; returning false reports failure through OnLoadFailure.
            /// </summary>
            public delegate bool ProcessFileLoadOutcome(WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg);

            /// <summary>
            /// Fires once, on the first change of Loaded to true, whether that comes from the
            /// English shortcut in Load or from a parsed file.
            /// </summary>
            public static LocLoadResultHandler OnLoadSuccess;
            public static LocLoadResultHandler OnLoadFailure;

            /// <summary>
            /// Lists the codes DetermineLanguage may return and T translates for.
            /// SupportedLanguages hands out this same array, so changing its elements changes both
            /// checks.
            /// </summary>
            private static string[] _supportedLanguages = { "en", "fr", "it", "de", "es", "zh-Hans", "zh-Hant", "ja", "ko", "th", "pt-BR" };

            // Determined by phone language at boot time
            private static string _language = null;

            // The result of parsing the translation file
            private static Dictionary<string, string> _languageDictionary = null;

            // Flag that records success or failure of load
            private static bool _loadedForGetterSetterOnly = false;
            /// <summary>
            /// Set by every Load call and read when the download completes. A second Load call
            /// before completion replaces it.
            /// </summary>
            private static ProcessFileLoadOutcome _processFileLoadOutcome = null;

            // URL of translation file
            private static string _languageUrlPrefix = ServerInterfaceClass.RootCDN_URL + "lang/Carpe_";

            /// <summary>
            /// Only the first call resolves the language; later calls just log. The URL prefix was
            /// fixed at type initialization from ServerInterfaceClass.RootCDN_URL.
            /// </summary>
            public static void Initialise()
            {
                Common.OutputAppendText("Loc._languageUrl=" + _languageUrlPrefix, ColouredUnityLogHandler.DebugRed_LongOutput);
                if (_language == null)
                {
                    _language = DetermineLanguage();
                }
                Common.OutputAppendText("Loc._language=" + _language, ColouredUnityLogHandler.DebugRed_LongOutput);
            }

            /// <summary>
            /// Also becomes true through the Language getter or GetLanguageFileURL, since both
            /// resolve the language on demand.
            /// </summary>
            public static bool IsInitialised
            {
                get
                {
                    return (_language != null);
                }
            }

            /// <summary>
            /// Writes the result into _language as well as returning it. A zh locale containing
            /// Hans or CN maps to zh-Hans, and any other zh locale maps to zh-Hant. Any pt locale
            /// maps to pt-BR. Otherwise the first two characters are used, so a locale beginning fr
            /// gives fr. A code not in the supported list, such as nl, falls back to en.
            /// </summary>
            public static string DetermineLanguage()
            {
                string locale = "en";
                locale = Common.GetAndroidLocaleLanguage();

                Common.OutputAppendText("Loc.locale=" + locale, ColouredUnityLogHandler.DebugRed_LongOutput);
                if (locale.StartsWith("zh"))
                {
                    if (locale.Contains("Hans") || locale.Contains("CN"))
                    {
                        _language = "zh-Hans";
                    }
                    else
                    {
                        _language = "zh-Hant";
                    }
                }
                else if (locale.StartsWith("pt"))
                {
                    _language = "pt-BR";
                }
                else
                    if (locale.Length >= 2)
                    _language = locale.Substring(0, 2);

                // Is this language supported?
                bool supported = false;
                foreach (string i in _supportedLanguages)
                {
                    if (i == _language)
                    {
                        supported = true;
                        break;
                    }
                }
                // A locale shorter than two characters leaves _language unchanged. If _language is
                // still null, it is not in the list and also becomes en.
                if (!supported)
                {
                    _language = "en";
                }

                return _language;
            }

            public static string[] SupportedLanguages
            {
                get
                {
                    return _supportedLanguages;
                }
            }

            /// <summary>
            /// Replaces the active dictionary by reference, overwriting anything already parsed
            /// from the translation file.
            /// </summary>
            public static void StoreOfflineTranslations(Dictionary<string, string> inOfflineTranslations)
            {
                _languageDictionary = inOfflineTranslations;
            }

            /// <summary>
            /// Without an argument, uses the current language and resolves it first if needed. For
            /// prefix P, language ja gives P followed by ja.xml. Because the prefix ends in
            /// lang/Carpe_, the file-name part is Carpe_ja.xml.
            /// </summary>
            public static string GetLanguageFileURL(string inLang = null)
            {
                if (inLang == null)
                    inLang = _language;
                if (inLang == null)
                {
                    inLang = _language = DetermineLanguage();
                }
                return _languageUrlPrefix + inLang + ".xml";
            }

            // Language code e.g. "en", "de", "zh-Hans"
            public static string Language
            {
                get
                {
                    if (_language == null)
                    {
                        _language = DetermineLanguage();
                    }
                    return _language;
                }
            }

            // A getter/setter so we can fire a delegate to a subscriber
            public static bool Loaded
            {
                get
                {
                    return _loadedForGetterSetterOnly;
                }

                // Private, so only Load and CompleteHandler change it. Setting false, or setting
                // true when already true, does nothing. So Loaded never returns to false, and
                // OnLoadSuccess fires at most once.
                private set
                {
                    bool fire = (!_loadedForGetterSetterOnly && value);
                    if (fire)
                    {
                        _loadedForGetterSetterOnly = true;
                        if (OnLoadSuccess != null)
                            OnLoadSuccess();
                    }
                }
            }

            /// <summary>
            /// Stores the callback even when already loaded; in that case nothing else happens.
            /// English needs no file because T returns the English text, so Load marks it loaded at
            /// once and OnLoadSuccess fires synchronously inside this call.
            /// </summary>
            public static void Load(ProcessFileLoadOutcome inProcessFileLoadOutcome)
            {
                _processFileLoadOutcome = inProcessFileLoadOutcome;
                if (!Loaded)
                {
                    if (!IsInitialised)
                        Initialise();

                    if (Language == "en")
                    {
                        Loaded = true;
                        return;
                    }

                    // Requests the file by name only, for example Carpe_de.xml, with
                    // CompleteHandler as the completion callback.
                    WWWCacheLoader.LoadFromCacheOrDownload(System.IO.Path.GetFileName(GetLanguageFileURL()), CompleteHandler, 3, 10.0f);
                }
            }

            /// <summary>
            /// On acceptance, decodes the bytes as UTF-8 and parses them, replacing any offline
            /// dictionary before Loaded is set, so OnLoadSuccess subscribers already see the new
            /// texts. On rejection, Loaded stays false, so a later Load call downloads again. With
            /// no stored callback, the result is ignored and neither event fires.
            /// </summary>
            private static void CompleteHandler(string inFilename, byte[] inBytes, WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg)
            {
                if (_processFileLoadOutcome != null)
                {
                    bool keepLoadingFile = _processFileLoadOutcome(inOutcome, inMsg);
                    if (keepLoadingFile)
                    {
                        _languageDictionary = ParseLoadedTranslationFile(System.Text.Encoding.UTF8.GetString(inBytes));
                        Loaded = true;
                    }
                    else
                    {
                        // The whole point of this delegate!
                        if (OnLoadFailure != null)
                            OnLoadFailure();
                    }
                }
                else
                {
                }
            }


            // Parse .xml file data from the inTranslations argument, and extract and
            // store each one as an element. This is required for translating to strings
            // of different language in the game.
            public static Dictionary<string, string> ParseLoadedTranslationFile(string inLoaderText)
            {
                Dictionary<string, string> newDictionary = new Dictionary<string, string>();
                // A match needs a trans-unit with a numeric id and a resname of upper-case
                // letters, digits and underscores, then whitespace, then a source element on one
                // line, then whitespace and the closing tag. Group 1 is the resname and group 2
                // the source text, kept as written with no XML unescaping. For example, a unit
                // with resname IDS_OK and source Ok adds IDS_OK mapped to Ok.
                Regex theRegex = new Regex("<trans-unit id=\"\\d+\" resname=\"([_A-Z0-9]+)\">\\r*\\n*\\s+<source>\\r*\\n*(.*)\\r*\\n*<\\/source>\\r*\\n*\\s+<\\/trans-unit>");
                MatchCollection matches = theRegex.Matches(inLoaderText);
                foreach (Match m in matches)
                {
                    string strId = m.Groups[1].Value;
                    // For a repeated resname, the first value is kept and later ones are skipped
                    // without notice.
                    if (newDictionary.ContainsKey(strId))
                    {
                    }
                    else
                    {
                        string strValue = m.Groups[2].Value;
                        newDictionary.Add(strId, strValue);
                    }

                }
                return newDictionary;
            }


            // Utility function to compute the stringId of the translation
            // from the given text in English
            private static string GetStringIdFromText(string inText)
            {
                // Only upper-cases the text, so spaces stay. Retry becomes RETRY, but New version
                // available becomes NEW VERSION AVAILABLE, which the parser's resname pattern can
                // never produce. Such texts need an explicit string id.
                return inText.ToUpper();
            }

            /// <summary>
            /// CompleteMessage sets this when the argument count differs from the placeholder
            /// count; nothing in this class clears it.
            /// </summary>
            public static string LastError = null;

            /// <summary>
            /// Falls back to the active dictionary, so one must be stored or loaded before a lookup
            /// through T. A missing id returns five question marks and logs the id with the English
            /// text.
            /// </summary>
            private static string _T(string inEnglish, string inStringIdOverride, string[] inArgs = null, Dictionary<string, string> inDictionary = null)
            {
                if (inDictionary == null)
                    inDictionary = _languageDictionary;

                string stringId = inStringIdOverride;
                if (stringId == null)
                {
                    stringId = "IDS_" + GetStringIdFromText(inEnglish);
                }

                string outString = null;
                inDictionary.TryGetValue(stringId, out outString);

                if (outString == null)
                {
                    outString = "?????";
                    Common.OutputAppendText("\n FAILED Loc::_T(" + stringId + ", " + inEnglish + ")");
                }
                else
                {
                    // Translation files can hold line breaks as the two characters backslash and
                    // n; this step turns them into real newlines.
                    if (outString.IndexOf(@"\n") >= 0)
                        outString = outString.Replace(@"\n", "\n");

                    // Do post-processing for arguments, we expect them to the string to be of the form "{arg}"
                    // e.g. "{0}" "{1:Argument 2}"
                    if (inArgs != null && inArgs.Length > 0)
                        outString = CompleteMessage(outString, inArgs);
                }

                return outString;
            }


            /// <summary>
            /// Matches blocks of the form {index:label}, with a non-greedy label that may be empty,
            /// such as {1:Argument 2} or {0:}.
            /// </summary>
            private static Regex _argBlockRegex = new Regex(@"{([0-9]+):(.*?)}");
            private static Regex _argIndexRegex = new Regex(@"([0-9]+)");

            // Finds all the occurrences of "{0}", "{1: Argument 2}" and replaces each with the corresponding element in inArgs
            private static string CompleteMessage(string inText, string[] inArgs)
            {
                MatchCollection matches = _argBlockRegex.Matches(inText);
                // A mismatch only records LastError; substitution still goes ahead.
                if (inArgs.Length != matches.Count)
                {
                    LastError = "Number of args supplied (" + inArgs.Length + ") does not match number of curly brackets (" + matches.Count + ")";
                }
                foreach (Match m in matches)
                {
                    string allBrackets = m.Groups[0].Value;
                    // The first digit run in a block is its index, since the digits follow the
                    // opening brace directly.
                    Match m2 = _argIndexRegex.Match(allBrackets);
                    if (m2.Success)
                    {
                        int argIndex = -1;
                        int.TryParse(m2.ToString(), out argIndex);
                        if (argIndex >= 0 && argIndex < inArgs.Length)
                        {
                            // Replace swaps every identical block at once, so a repeated {0:count}
                            // is filled in one pass. For example, text {0:count} coins with
                            // argument 5 gives 5 coins.
                            inText = inText.Replace(allBrackets, inArgs[argIndex]);
                        }
                        else
                        {
                            // An index beyond the arguments, such as {2:x} with two arguments, is
                            // removed rather than left in the text.
                            inText = inText.Replace(allBrackets, string.Empty);
                        }
                    }
                }
                return inText;
            }

            /// <summary>
            /// Only a supported language other than en reaches the dictionary. For en, an
            /// unsupported code, or a language not yet resolved (null is never in the list),
            /// inEnglish is returned unchanged with no argument substitution. When no arguments are
            /// passed, params supplies an empty array and substitution is skipped.
            /// </summary>
            static public string T(string inEnglish, string inStringIdOverride = null, params string[] inArgs)
            {

                // If we are running in English or we don't explicitly support the current language, return the English text
                if (_language == "en" || System.Array.IndexOf(_supportedLanguages, _language) == -1)
                {
                    return inEnglish;
                }
                return _T(inEnglish, inStringIdOverride, inArgs);
            }

            /// <summary>
            /// Looks up in the given dictionary regardless of the current language. The English
            /// text is empty, so without an override the id is just IDS_.
            /// </summary>
            static public string GrabTranslation(Dictionary<string, string> inTranslatedDict, string inStringIdOverride = null, string[] inArgs = null)
            {
                return _T(string.Empty, inStringIdOverride, inArgs, inDictionary: inTranslatedDict);
            }


            // UPPER CASE conversion version of "T"

            static public string TU(string inEnglish, string inStringIdOverride = null, string[] inArgs = null)
            {
                // Upper-cases whatever T returns, including untouched English text and the
                // question-mark fallback.
                return Loc.T(inEnglish, inStringIdOverride, inArgs).ToUpper();
            }
        }
    }
}
