/*
 * Holds a phrase's current translation and refreshes it whenever Lean Localization reports a
 * language change or the phrase is reassigned, then runs an optional callback.
 */
using UnityEngine;
using System;

public class DynamicLocalizedText {

    private string phrase;
    private string text;
    private Action action;
    private Action listener;
    
    public DynamicLocalizedText(string phrase, Action action = null){
        this.phrase = phrase;
        // The listener holds this text weakly, so that a text no one keeps is collected and its finalizer unsubscribes it.
        var self = new WeakReference<DynamicLocalizedText>(this);
        listener = () => { DynamicLocalizedText target; if(self.TryGetTarget(out target)) target.UpdateTranslation(); };
        Lean.LeanLocalization.OnLocalizationChanged += listener;
        UpdateTranslation();
        // Assigned after the first UpdateTranslation, so the callback runs only on later
        // refreshes, not at construction.
        this.action = action;
    }

    ~DynamicLocalizedText(){
        Lean.LeanLocalization.OnLocalizationChanged -= listener;
    }

    private void UpdateTranslation(){

        // A missing translation falls back to the raw phrase, and Arabic text is passed through
        // ArabicFixer before it is stored.
        if(Lean.LeanLocalization.GetTranslation(phrase) != null){
            if(GenericSingletonMonoBehaviour<LocalizationManager>.Instance.CurrentLanguage == SystemLanguage.Arabic){
                text = ArabicSupport.ArabicFixer.Fix(Lean.LeanLocalization.GetTranslation(phrase).Text);
            }
            else{
                text = Lean.LeanLocalization.GetTranslation(phrase).Text;
            }
        }
        else{
            text = phrase;
        }

        if(action != null){
            action();
        }
    }

    public string Phrase{
        set{phrase = value; UpdateTranslation();}
    }

    public string Text{
        get{ return text;}
    }
}
