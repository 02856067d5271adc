/*
 * Loads the selected language's JSON on first use and copies six strings into a LanguageData,
 * which is cached. A later change of SelectedLanguage is not picked up, because the cache is never
 * cleared.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The texts of the selected language, from Resources "Language/" + SelectedLanguage.
/// </summary>
public class LanguageManager : Singleton<LanguageManager>
{
    public string SelectedLanguage = "English";

    private LanguageData _selectedLanguageData;

    public LanguageData SelectedLanguageData
    {
        get
        {
            if (_selectedLanguageData == null)
            {
                bool success = false;
                // A key missing from the file leaves its field null, since the Hashtable gives
                // null and casting null to string succeeds.
                Hashtable texts = (Hashtable)JSON.JsonDecode(Resources.Load<TextAsset>("Language/" + SelectedLanguage).text, ref success);
                _selectedLanguageData = new LanguageData();
                _selectedLanguageData.AutoPlay = (string)texts["auto_play"];
                _selectedLanguageData.ReadToMe = (string)texts["read_to_me"];
                _selectedLanguageData.ReadMyself = (string)texts["read_myself"];
                _selectedLanguageData.Share = (string)texts["share"];
                _selectedLanguageData.MoreBooks = (string)texts["more_books"];
                _selectedLanguageData.Game = (string)texts["game"];
            }
            return _selectedLanguageData;
        }
    }
}

/// <summary>
/// Holds the button labels, one string per key of the language file.
/// </summary>
public class LanguageData
{
    public string AutoPlay;
    public string ReadToMe;
    public string ReadMyself;
    public string Share;
    public string MoreBooks;
    public string Game;
}
