// Stands in for the M2H Localization package's Language class: looks texts up by key in the loaded language file.
// A language file is a TextAsset "Languages/<CODE>" (found through Resources.Load) holding lines "KEY=text";
// when none is loaded, Get returns the key itself.
using System.Collections.Generic;
using UnityEngine;

public static class Language
{
    private static LanguageCode currentLanguage = LanguageCode.EN;
    private static Dictionary<string, string> texts;

    public static LanguageCode CurrentLanguage()
    {
        return currentLanguage;
    }

    public static void SwitchLanguage(LanguageCode code)
    {
        currentLanguage = code;
        texts = null;
    }

    public static string Get(string key)
    {
        if (key == null)
            return null;

        if (texts == null)
            texts = Load(currentLanguage);

        string text;
        if (texts.TryGetValue(key, out text))
            return text;

        return key;
    }

    private static Dictionary<string, string> Load(LanguageCode code)
    {
        var result = new Dictionary<string, string>();
        var asset = Resources.Load("Languages/" + code) as TextAsset;
        if (asset == null || asset.text == null)
            return result;

        foreach (string line in asset.text.Split('\n'))
        {
            int index = line.IndexOf('=');
            if (index <= 0)
                continue;
            result[line.Substring(0, index).Trim()] = line.Substring(index + 1).TrimEnd('\r').Replace("\\n", "\n");
        }

        return result;
    }
}
