/*
 * Lets the player cycle the display language among six entries and tells every registered listener
 * when it changes. Init fills each slot with that language's own name in upper case, starts on the
 * current language and shows it. SetValue applies the chosen language, then calls UpdateLanguage
 * on each subscriber. The subscriber list is static, so every instance and listener shares it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Splash{
public class LanguageOption : OptionItem{

    public static List<ILanguageUpdater> langageTexts = new List<ILanguageUpdater>();

    public override void Init(){
        base.Init();
        values = new string[6];
        for(int i=0;i<6;i++){
            // A slot stays null when the singleton is missing or has no word for that language.
            if(SingletonScriptableObject<TextLanguages>.Instance!=null && !string.IsNullOrEmpty(SingletonScriptableObject<TextLanguages>.Instance.GetWordWithLanguage(TextCode.language_type, (Language)i)))
                values[i] = SingletonScriptableObject<TextLanguages>.Instance.GetWordWithLanguage(TextCode.language_type, (Language)i).ToUpper();
        }
        index = (int)SingletonScriptableObject<TextLanguages>.Instance.currentLanguage;
        SetNewText();
    }

    public static void SubscribeToLanguageUpdate(ILanguageUpdater langageUpdater){
        langageTexts.Add(langageUpdater);
    }

    public static void UnsubscribeToLanguageUpdate(ILanguageUpdater langageUpdater){
        langageTexts.Remove(langageUpdater);
    }

        public override void SetValue()
        {
            SingletonScriptableObject<TextLanguages>.Instance.SetCurrentLanguage((Language)index);
            foreach(ILanguageUpdater languageUpdater in langageTexts)
            {
                if (languageUpdater != null)
                    languageUpdater.UpdateLanguage();
            }
        }
    }
}
