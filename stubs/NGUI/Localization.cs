// Stands in for the NGUI UI library (not the real one): Localization, the keeper of the current
// language. The language is a text file in Resources named after it (English.txt), with one
// "KEY = value" entry a line; blank lines and lines starting with "//" are skipped, and "\n" in a
// value stands for a line break. Get returns the key itself when the language has no such entry.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    static Localization mInst;

    public string startingLanguage = "English";

    Dictionary<string, string> mDictionary = new Dictionary<string, string>();
    string mLanguage;

    /// <summary>The scene's Localization, or a new one kept across level loads.</summary>
    public static Localization instance
    {
        get
        {
            if (mInst == null)
            {
                mInst = FindObjectOfType<Localization>();
                if (mInst == null)
                {
                    GameObject go = new GameObject("_Localization");
                    DontDestroyOnLoad(go);
                    mInst = go.AddComponent<Localization>();
                }
            }
            return mInst;
        }
    }

    public string currentLanguage
    {
        get { return mLanguage; }
        set
        {
            if (mLanguage == value)
                return;
            startingLanguage = value;
            mDictionary = new Dictionary<string, string>();
            mLanguage = null;
            TextAsset asset = string.IsNullOrEmpty(value) ? null : Resources.Load(value, typeof(TextAsset)) as TextAsset;
            if (asset != null)
                Load(asset);
        }
    }

    void Awake()
    {
        if (mInst == null || mInst == this)
        {
            mInst = this;
            DontDestroyOnLoad(gameObject);
            if (mLanguage == null)
                currentLanguage = startingLanguage;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (mInst == this)
            mInst = null;
    }

    void Load(TextAsset asset)
    {
        mLanguage = asset.name;
        foreach (string raw in asset.text.Split('\n'))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("//"))
                continue;
            string[] split = line.Split(new[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length == 2)
                mDictionary[split[0].Trim()] = split[1].Trim().Replace("\\n", "\n");
        }
    }

    public string Get(string key)
    {
        string val;
        return key != null && mDictionary.TryGetValue(key, out val) ? val : key;
    }
}
