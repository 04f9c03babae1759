/*
 * Fills a map from text identifiers to language entries and keeps a local JSON copy of it under
 * the persistent data path. At startup the server version, as "major.minor", is compared with the
 * one saved in PlayerPrefs. A changed or missing record forces a new download; otherwise the local
 * file is read, and it is downloaded only if absent. getValue then looks texts up through the
 * static instance set in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.Networking;

public class LangLoader : MonoBehaviour
{
    static LangLoader instance = null;

    private string filePath;
    
    [SerializeField]
    private Dictionary<string, ModelLanguage> langMap = new Dictionary<string, ModelLanguage>();

    public Dictionary<string, ModelLanguage> getLanguageMap()
    {
        return langMap;
    }

    /// <summary>
    /// Returns the French text for a key, or the key itself when it is absent. With an empty map,
    /// as after a failed download, getValue("menu.play") returns "menu.play".
    /// </summary>
    public string getValue(string key)
    {
        string value = key;
        if (langMap.ContainsKey(key))
        {
            value = langMap[key].value_fr;
        }
        return value;
    }

    public static LangLoader getInstance()
    {
        return instance;
    }

    /// <summary>
    /// Downloads whenever no file exists, even without forceUpdate, so the offline path still
    /// fetches if it can. The download is asynchronous: entries appear in langMap only when the
    /// response arrives, and a failed download leaves the map as it was and writes no file.
    /// </summary>
    public void checkLanguageFile(string filePath, bool forceUpdate)
    {
        List<ModelLanguage> langList = new List<ModelLanguage>();
        if (!File.Exists(filePath) || forceUpdate)
        {
            StartCoroutine(API.GetHttp(Configuration.ArenaAPIServerURL + "/languages",
                www =>
                {
                    if (www.Request.result == UnityWebRequest.Result.Success)
                    {
                        langList = API.getJsonArray<ModelLanguage>(www.Content);
                        foreach (ModelLanguage language in langList)
                        {
                            // Add throws on an identifier seen twice, so each identifier must
                            // appear once across the list and any entries already in the map.
                            langMap.Add(language.identifier, language);
                        }
                        // The raw response is stored as it is, the same JSON array that the else
                        // branch parses on later runs.
                        File.WriteAllText(filePath, www.Content);
                    }
                }));
        }
        else
        {
            string content = File.ReadAllText(filePath);
            langList = API.getJsonArray<ModelLanguage>(content);
            foreach (ModelLanguage language in langList)
            {
                langMap.Add(language.identifier, language);
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        langMap = new Dictionary<string, ModelLanguage>();
        // The path is fixed before the request because the callback passes it to
        // checkLanguageFile.
        filePath = Application.persistentDataPath + "/languages.json";
        StartCoroutine(API.GetHttp(Configuration.ArenaAPIServerURL + "/versions",
            www =>
            {
                if (www.Request.result == UnityWebRequest.Result.Success)
                {
                    ModelVersion version = API.getJson<ModelVersion>(www.Content);
                    
                    // With no stored version the file is refreshed and the version saved.
                    if (PlayerPrefs.HasKey("version"))
                    {
                        // Versions compare as text: major 1 and minor 4 give "1.4", so a
                        // difference in either number triggers the refresh.
                        if (PlayerPrefs.GetString("version") != version.majorversion + "." + version.minorversion)
                        {
                            // The stale file goes first: should the download fail, the next launch
                            // finds no file and downloads it again.
                            File.Delete(filePath);
                            checkLanguageFile(filePath, true);
                            
                            PlayerPrefs.SetString("version", version.majorversion + "." + version.minorversion);
                        }
                        else
                        {
                            checkLanguageFile(filePath, false);
                        }
                    }
                    else
                    {
                        checkLanguageFile(filePath, true);
                        PlayerPrefs.SetString("version", version.majorversion + "." + version.minorversion);
                    }
                }
                else
                {
                    // Without the server's version the cached file, if any, is read.
                    checkLanguageFile(filePath, false);
                }
            }));
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
