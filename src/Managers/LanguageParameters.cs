/*
 * A static list of the Unity SystemLanguage values the game supports.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's languages, in the order LanguageIndex is saved in.
/// </summary>
public static class LanguageParameters
{
    /// <summary>
    /// A language's index is its position here, from English at 0 to Arabic at 13. Inserting or
    /// reordering entries changes which language a saved index means.
    /// </summary>
    public static readonly List<SystemLanguage> list = new List<SystemLanguage>
    {
        SystemLanguage.English,
        SystemLanguage.German,
        SystemLanguage.French,
        SystemLanguage.Italian,
        SystemLanguage.Spanish,
        SystemLanguage.Portuguese,
        SystemLanguage.Russian,
        SystemLanguage.Turkish,
        SystemLanguage.Polish,
        SystemLanguage.Japanese,
        SystemLanguage.Korean,
        SystemLanguage.ChineseSimplified,
        SystemLanguage.ChineseTraditional,
        SystemLanguage.Arabic
    };
}
