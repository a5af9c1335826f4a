using UnityEngine;
using System;

public class DynamicLocalizedText {

    private string phrase;
    private string text;
    private Action action;
    
    public DynamicLocalizedText(string phrase, Action action = null){
        this.phrase = phrase;
        Lean.LeanLocalization.OnLocalizationChanged += UpdateTranslation;
        UpdateTranslation();
        this.action = action;
    }

    ~DynamicLocalizedText(){
        Lean.LeanLocalization.OnLocalizationChanged -= UpdateTranslation;
    }

    private void UpdateTranslation(){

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
