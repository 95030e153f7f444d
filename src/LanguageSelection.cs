/*
 * Fills the attached popup list with the names of Localization's language assets and writes the
 * chosen name back as the current language; Start hooks the popup so a selection calls
 * OnLanguageSelection.
 */
using UnityEngine;

/// <summary>
/// Very simple script that can be used to select the current language using a UIPopupList.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
    UIPopupList mList;

    void Start ()
    {
        mList = GetComponent<UIPopupList>();

        UpdateList();
        mList.eventReceiver = gameObject;
        mList.functionName = "OnLanguageSelection";
    }

    void UpdateList ()
    {
        // If either Localization or its language array is missing, the popup keeps whatever items
        // it already had.
        if (Localization.instance != null && Localization.instance.languages != null)
        {
            mList.items.Clear();

            for (int i = 0, imax = Localization.instance.languages.Length; i < imax; ++i)
            {
                TextAsset asset = Localization.instance.languages[i];
                // Null entries are skipped, so a popup item's position can differ from its index
                // in the languages array.
                if (asset != null) mList.items.Add(asset.name);
            }

            // Preselects the active language so the popup opens showing it.
            mList.selection = Localization.instance.currentLanguage;
        }
    }

    void OnLanguageSelection (string language)
    {
        if (Localization.instance != null)
            Localization.instance.currentLanguage = language;
    }
}
