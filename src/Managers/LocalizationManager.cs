/*
 * Chooses the game language and hands out matching font sets. At Awake it uses the saved language
 * index; if that is -1 it uses the device language's position in LanguageParameters.list, or
 * failing that a fallback from GetLanguageIndex. SetLanguageIndex saves the index, finds the Unity
 * and TextMeshPro font sets configured for that language and pushes each to its registered
 * listeners. It then sets the Lean localization language by enum name. Listeners that register
 * later get the current language's font set at once, so they need not exist before Awake.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-language TextMeshPro font with its materials. Language stays Unknown unless set in the
/// inspector, so an unset entry matches no real language.
/// </summary>
[System.Serializable]
public class TMPROFontSet
{
    public TMPro.TMP_FontAsset font;
    public Material shadowMaterial;
    public Material strokeMaterial;
    public Material motivationalMaterial;
    public SystemLanguage Language = SystemLanguage.Unknown;
    public bool leftAligned = true;
}

/// <summary>
/// Per-language legacy Unity fonts, matched to the current language the same way as the TextMeshPro
/// sets.
/// </summary>
[System.Serializable]
public class UnityFontSet
{
    public Font smallFont;
    public Font bigFont;
    public SystemLanguage Language = SystemLanguage.Unknown;
    public bool leftAligned = true;
}

public class LocalizationManager : GenericSingletonMonoBehaviour<LocalizationManager>
{
    /// <summary>
    /// Set only through SetLanguageIndex, so it mirrors the saved index.
    /// </summary>
    private SystemLanguage currentLanguage;

    /// <summary>
    /// Inspector lists searched by Language; when several entries share a language, the first one
    /// wins.
    /// </summary>
    [SerializeField] private List<TMPROFontSet> tmProFonts = new List<TMPROFontSet>();
    [SerializeField] private List<UnityFontSet> unityFonts = new List<UnityFontSet>();

    /// <summary>
    /// Each listener is told on registration and again on every language change.
    /// </summary>
    private List<IListener<UnityFontSet>> unityFontListeners = new List<IListener<UnityFontSet>>();
    private List<IListener<TMPROFontSet>> tMPROFontListeners = new List<IListener<TMPROFontSet>>();

    private void Awake()
    {
        base.Awake();
        int languageIndex = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LanguageIndex;
        // -1 marks that no language has been chosen yet.
        if (languageIndex == -1)
        {
            var systemLang = Application.systemLanguage;
            // A device language that is itself in the list is used directly; for example, French
            // at position 2 gives index 2.
            if (LanguageParameters.list.Exists(item => item == systemLang))
            {
                languageIndex = LanguageParameters.list.FindIndex(item => item == systemLang);
            }
            else
            {
                // Otherwise the device language is mapped to a supported one, for example
                // Ukrainian to Russian.
                languageIndex = GetLanguageIndex();
            }
        }
        SetLanguageIndex(languageIndex);

        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LanguageIndex = languageIndex;
    }

    /// <summary>
    /// index must lie within LanguageParameters.list, since the list indexer throws otherwise; the
    /// index is saved before that lookup.
    /// </summary>
    public void SetLanguageIndex(int index)
    {
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LanguageIndex = index;
        currentLanguage = LanguageParameters.list[index];

        UpdateUnityFonts(currentLanguage);
        UpdateTMPROFonts(currentLanguage);

        // Lean receives the enum name, for example "English", so its language names must match
        // SystemLanguage names.
        Lean.LeanLocalization.CurrentLanguage = currentLanguage.ToString();
    }

    void UpdateUnityFonts(SystemLanguage language)
    {
        // If no set exists for this language, a log line is written and listeners keep their
        // previous fonts.
        var fontSet = unityFonts.Find(item => item.Language == language);
        if (fontSet != null)
        {
            unityFontListeners.ForEach(item => { item.OnValueChanged(fontSet); });
        }
        else
        {
            Debug.Log("Cannot find language specified: " + language.ToString());
        }
    }

    void UpdateTMPROFonts(SystemLanguage language)
    {
        var fontSet = tmProFonts.Find(item => item.Language == language);
        if (fontSet != null)
        {
            tMPROFontListeners.ForEach(item => { item.OnValueChanged(fontSet); });
        }
        else
        {
            Debug.Log("Cannot find language specified: " + language.ToString());
        }
    }

    public void RegisterUnityFontListener(IListener<UnityFontSet> listener)
    {
        if (!unityFontListeners.Contains(listener))
        {
            unityFontListeners.Add(listener);
            // A listener registered while the current language has no set gets nothing until a
            // change to a language that has one.
            var fontSet = unityFonts.Find(item => item.Language == currentLanguage);
            if (fontSet != null)
            {
                listener.OnValueChanged(fontSet);
            }
        }
    }

    public SystemLanguage CurrentLanguage
    {
        get { return currentLanguage; }
    }

    public void RegisterTMProListener(IListener<TMPROFontSet> listener)
    {
        if (!tMPROFontListeners.Contains(listener))
        {
            tMPROFontListeners.Add(listener);
            var fontSet = tmProFonts.Find(item => item.Language == currentLanguage);
            if (fontSet != null)
            {
                listener.OnValueChanged(fontSet);
            }
        }
    }

    /// <summary>
    /// Maps the device language to a target. Some languages map to themselves, Belarusian and
    /// Ukrainian map to Russian, and generic Chinese maps to ChineseSimplified. The rest of the
    /// listed cases, including Unknown, map to English.
    /// </summary>
    int GetLanguageIndex()
    {
        var language = SystemLanguage.Unknown;

        switch (Application.systemLanguage)
        {
            case SystemLanguage.Afrikaans:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Arabic:
                language = SystemLanguage.Arabic;
                break;
            case SystemLanguage.Basque:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Belarusian:
                language = SystemLanguage.Russian;
                break;
            case SystemLanguage.Bulgarian:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Catalan:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Chinese:
                language = SystemLanguage.ChineseSimplified;
                break;
            case SystemLanguage.ChineseTraditional:
                language = SystemLanguage.ChineseTraditional;
                break;
            case SystemLanguage.Czech:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Danish:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Dutch:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.English:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Estonian:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Faroese:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Finnish:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.French:
                language = SystemLanguage.French;
                break;
            case SystemLanguage.German:
                language = SystemLanguage.German;
                break;
            case SystemLanguage.Greek:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Hebrew:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Hungarian:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Icelandic:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Indonesian:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Italian:
                language = SystemLanguage.Italian;
                break;
            case SystemLanguage.Japanese:
                language = SystemLanguage.Japanese;
                break;
            case SystemLanguage.Kazakh:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Korean:
                language = SystemLanguage.Korean;
                break;
            case SystemLanguage.Latvian:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Lithuanian:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Norwegian:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Polish:
                language = SystemLanguage.Polish;
                break;
            case SystemLanguage.Portuguese:
                language = SystemLanguage.Portuguese;
                break;
            case SystemLanguage.Romanian:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Russian:
                language = SystemLanguage.Russian;
                break;
            case SystemLanguage.SerboCroatian:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Slovak:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Slovenian:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Spanish:
                language = SystemLanguage.Spanish;
                break;
            case SystemLanguage.Swedish:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Thai:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Turkish:
                language = SystemLanguage.Turkish;
                break;
            case SystemLanguage.Ukrainian:
                language = SystemLanguage.Russian;
                break;
            // An unreported device language falls back to English like the unsupported ones.
            case SystemLanguage.Unknown:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.Vietnamese:
                language = SystemLanguage.English;
                break;
            case SystemLanguage.ChineseSimplified:
                language = SystemLanguage.ChineseSimplified;
                break;
            // Languages with no case leave the target as Unknown, which then resolves through the
            // check below.
            default:
                break;
        }

        // Returns the target's position in LanguageParameters.list, or 0 (the first entry) when
        // the target is not in the list. For example, a Ukrainian device with Russian at position
        // 4 returns 4.
        if (LanguageParameters.list.Contains(language))
        {
            return LanguageParameters.list.FindIndex(item => item == language);
        }
        return 0;
    }
}
