/*
 * Serves text in the current language from Resources files under Language/, falling back to the
 * English file when the language has none. SensitiveWords caches the lines of the sensitive-word
 * file, and GetTable caches parsed JSON tables by name. Both compare GameClient's language on each
 * access and reload after it changes.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LitJson;

public class LanguageSystem : Singleton<LanguageSystem>
{
    public class SensitiveWords
    {
        private string m_strLanguage = null;
        private List<string> m_listWords = new List<string>();

        private List<string> Words
        {
            get
            {
                string strLanguage = Singleton<LanguageSystem>.Instance.CurrentLanguage;
                // m_strLanguage starts null, so the first read loads the file; with no file in
                // either language the list stays empty.
                if (m_strLanguage != strLanguage)
                {
                    m_strLanguage = strLanguage;
                    m_listWords.Clear();
                    string strText = LoadText("sensitive");
                    if (strText != null)
                    {
                        // Splits on '\n' only; Trim also drops the '\r' left by CRLF line ends.
                        foreach (string strLine in strText.Split('\n'))
                        {
                            if (strLine.Trim().Length > 0)
                            {
                                m_listWords.Add(strLine.Trim());
                            }
                        }
                    }
                }
                return m_listWords;
            }
        }

        public string GetSensitiveString(string strText)
        {
            // Returns the first listed word contained in the text, ignoring case, or an empty
            // string when none is.
            foreach (string strWord in Words)
            {
                if (strText.IndexOf(strWord, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return strWord;
                }
            }
            return string.Empty;
        }

        public string Filter(string strText)
        {
            foreach (string strWord in Words)
            {
                // Escape makes each word match literally; every case-insensitive hit becomes one
                // asterisk per character, e.g. the word 'bad' turns 'aBADx' into 'a***x'.
                strText = Regex.Replace(strText, Regex.Escape(strWord), new string('*', strWord.Length), RegexOptions.IgnoreCase);
            }
            return strText;
        }
    }

    private StringIDTable m_pobjIDTable = new StringIDTable();
    private SensitiveWords m_pobjSensitive = new SensitiveWords();
    private Dictionary<string, JsonData> m_dictTables = new Dictionary<string, JsonData>();
    private string m_strTablesLanguage = null;

    public string CurrentLanguage
    {
        get { return GameClient.Instance.m_strLanguage; }
    }

    public StringIDTable IDTable
    {
        get { return m_pobjIDTable; }
    }

    public SensitiveWords Sensitive
    {
        get { return m_pobjSensitive; }
    }

    // "Language/<name>_<language>" from Resources, the English file when the language has none.
    public static string LoadText(string strName)
    {
        string strText = FileUtils.ReadResourceText("Language/" + strName + "_" + Singleton<LanguageSystem>.Instance.CurrentLanguage);
        return strText ?? FileUtils.ReadResourceText("Language/" + strName + "_en");
    }

    public JsonData GetTable(string strName)
    {
        // A language change empties the cache so every table reloads from the new language's
        // files.
        if (m_strTablesLanguage != CurrentLanguage)
        {
            m_strTablesLanguage = CurrentLanguage;
            m_dictTables.Clear();
        }

        JsonData pobjTable = null;
        if (!m_dictTables.TryGetValue(strName, out pobjTable))
        {
            string strText = LoadText(strName);
            // A missing file is cached as null as well, so it is not looked up again until the
            // language changes.
            pobjTable = strText == null ? null : JsonMapper.ToObject(strText);
            m_dictTables[strName] = pobjTable;
        }
        return pobjTable;
    }
}
