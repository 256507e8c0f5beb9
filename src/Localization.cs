/*
 * Keeps the language packs assigned in the inspector in a static list and exposes the current one
 * through `selected`, which defaults to the first pack on Awake. Selecting by name ignores case
 * and keeps the old pack if none matches. ID returns a pack's index or -1 and, unlike selection,
 * compares names with exact case.
 */
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    static List<LanguagePack> all;
    public  List<LanguagePack> languages = new List<LanguagePack>();
    public static LanguagePack selected;

    private void Awake()
    {
        all = languages;
        selected = all[0];
    }

    public static void SelectLanguage(string s)
    {
        foreach (var language in all)
        {
            if (language.name.ToLower() == s.ToLower())
            {
                selected = language;
                return;
            }
        }

        Debug.LogWarning("Language with the name " + s + " not found!");
    }

    public static int ID(string s = null)
    {
        // A null argument asks for the index of the currently selected pack.
        if (s == null) s = selected.name;
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i].name == s)
                return i;
        }
        return -1;
    }

}
