/*
 * Loads one JSON string table at startup, chosen by the system language with a default fallback.
 * Lookups fall back to the key itself when no text is found. The static helpers return the key
 * while no instance exists. Quantity lookups pick one of several forms separated by pipes.
 */
using UnityEngine;
using SimpleJSON;

public class LanguageManager : MonoBehaviour
{
	public static LanguageManager Instance{ get; private set; }

	private JSONNode mRootNode;

    public string localizationTemplate = "{0}";

    public static string GetLangString(string key, bool isSingleLine = false)
    {
        if (Instance == null)
            return key;

        return Instance.GetString(key, isSingleLine);
    }

    public static string GetLangQuantityString(string key, int count, bool isSingleLine = false)
    {
        if (Instance == null)
            return key;

        return Instance.GetQantityString(key, count, isSingleLine);
    }

    void Awake()
	{
		if (Instance != null)
		{
			// A duplicate removes only this component, keeping the first instance and its table.
			Destroy(this);
			return;
		} 
		Instance = this;

        // With the default template "{0}" and an English system language, this loads the resource
        // Lang-English. If that resource is absent, it loads Lang-Default.
        TextAsset jsonData = Resources.Load<TextAsset> (string.Format(localizationTemplate, string.Format("Lang-{0}", Application.systemLanguage)));
        if(jsonData == null)
            jsonData = Resources.Load<TextAsset> (string.Format(localizationTemplate, "Lang-Default"));
		mRootNode = JSON.Parse(jsonData.text);
	}

	public string GetString(string key, bool inSingleLine = false)
	{
		if (mRootNode == null){ 
            return key;
		}
		if (string.IsNullOrEmpty(key))
		{
            return key;
		}

		string result = (string)mRootNode [key];
        // Missing or empty entries fall back to the key, so the caller still has text to show.
        if (result == null || result == string.Empty)
        {
            return key;
        }

        if (inSingleLine)
        {
            result = result.Replace('\n', ' ');
        }
		return result;
	}

    public string GetQantityString(string key, int count, bool inSingleLine = false)
    {
        string target = GetString(key);

        string[] forms = target.Split('|');

        string result = null;

        if (forms.Length > 2)
        {

            // With three or more forms, 21 gives form 0 and 23 gives form 1. Numbers such as 11
            // and 12 are held back by the teen checks, so they fall to the last form, as 5 does.
            if (count % 10 == 1 && count % 100 != 11)

            {

                // 1, 21..31, 41..51

                result = forms[0];

            }

            else if (count % 10 > 1 && count % 10 < 5 && !(count % 100 >= 10 && count % 100 <= 15))

            {

                // 2-4, 22-24, 32-34

                result = forms[1];

            }

            else
            {

                result = forms[forms.Length - 1];

            }
        }
        else if (forms.Length > 0)
        {
            // With one or two forms, only an exact count of 1 takes the first form.
            if (count == 1)
            {
                result = forms[0];
            }
            else
            {
                result = forms[forms.Length - 1];
            }
        }

        if (result == null)
        {
            result = key;
        }
        if (inSingleLine)
        {
            result = result.Replace('\n', ' ');
        }

        return result;
    }
}
