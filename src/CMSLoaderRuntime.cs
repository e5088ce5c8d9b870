/*
 * Refreshes CMS content and config from the server with coroutines instead of blocking. Content is
 * first primed from the copies saved under Resources, then replaced by the download. In the
 * editor, a successful content download is saved and followed by a worksheet request, whose result
 * regenerates CMSConstants together with that content. Config downloads are split into Resources
 * files in the editor. Listeners receive the raw JSON through OnContentDownloaded and
 * OnConfigDownloaded.
 */
using UnityEngine;
using System.Collections;

public class CMSLoaderRuntime : MonoBehaviour
{

    public delegate void ContentDownloadEvent(string jsonData);
    /// <summary>
    /// Both events start with an empty handler, so raising them with no subscribers does not throw.
    /// </summary>
    public event ContentDownloadEvent OnContentDownloaded = delegate(string a) { };
    public event ContentDownloadEvent OnConfigDownloaded = delegate (string a) { };

    enum DataType
    {
        Content,
        Sheets,
        Config
    }

    string _jsonDataContent;
    string _jsonDataContentSheets;
    string _jsonDataConfig;

    public void FetchContentJSON()
    {
        // Loading CMS/Content.json finds the Content.json.txt TextAsset written by
        // CMSLoader.SaveToResources, and ToString yields its text. If that file is absent, Load
        // returns null and this line throws.
        _jsonDataContent = Resources.Load(CMSLoader.RESOURCES_CONTENT_JSON).ToString();
        _jsonDataContentSheets = Resources.Load(CMSLoader.RESOURCES_CONTENT_SHEETS_JSON).ToString();

        StartCoroutine(LoadFromServer(CMSLoader.SERVER_CONTENT_DOWNLOAD_URL, _jsonDataContent, DataType.Content));
    }

    public void FetchConfigJSON()
    {
        _jsonDataConfig = string.Empty;

        StartCoroutine(LoadFromServer(CMSLoader.SERVER_CONFIG_URL, _jsonDataConfig, DataType.Config));
    }


    void ContentDataReceived(string jsonDataContent)
    {
        if (string.IsNullOrEmpty(jsonDataContent))
        {
            if (Debug.isDebugBuild)
            {
                Debug.LogError("No Data received from server while refreshing data");
            }
            return;
        }
        if (Application.isEditor)
        {
            CMSLoader.SaveToResources(CMSLoader.CONTENT_FILENAME, jsonDataContent);
            // Sheets are requested only after content arrives, so _jsonDataContent already holds
            // the new content when the constants file is generated.
            StartCoroutine(LoadFromServer(CMSLoader.SERVER_CONTENT_SHEETS_URL, _jsonDataContentSheets, DataType.Sheets));
        }
        // Raised outside the editor too; only the saving and the sheets request are editor-only.
        OnContentDownloaded(jsonDataContent);
    }

    void ContentSheetDataReceived(string jsonDataContentSheets)
    {
        if (string.IsNullOrEmpty(jsonDataContentSheets))
        {
            if (Debug.isDebugBuild)
            {
                Debug.LogError("No Data received from server while refreshing data");
            }
            return;
        }
        if (Application.isEditor)
        {
            CMSLoader.SaveCMSConstantsCSharpFile(_jsonDataContent, jsonDataContentSheets);
        }
        
    }

    void ConfigDataReceived(string jsonData)
    {
        if (string.IsNullOrEmpty(jsonData))
        {
            if (Debug.isDebugBuild)
            {
                Debug.LogError("No Data received from server while refreshing data");
            }
            return;
        }
        if (Application.isEditor)
        {
            CMSLoader.SplitAndSaveToResources(jsonData);
        }

        OnConfigDownloaded(jsonData);
    }

    /// <summary>
    /// When STATUS lacks 200 the coroutine only logs and stops, so no handler or event runs. On
    /// success, the type picks which field stores the text and which handler gets it.
    /// </summary>
    IEnumerator LoadFromServer(string path, string jsonData, DataType type)
    {
        WWW www = new WWW(path);
        while (!www.isDone) yield return null;

        if (!www.responseHeaders.ContainsKey("STATUS") || !www.responseHeaders["STATUS"].Contains("200"))
        {
            Debug.LogError(www.error);
            yield break;
        }
        jsonData = www.text;

        if (type == DataType.Content)
        {
            _jsonDataContent = jsonData;
            ContentDataReceived(_jsonDataContent);
        }
        else if (type == DataType.Sheets)
        {
            _jsonDataContentSheets = jsonData;
            ContentSheetDataReceived(_jsonDataContentSheets);
        }
        else if (type == DataType.Config)
        {
            _jsonDataConfig = jsonData;
            ConfigDataReceived(_jsonDataConfig);
        }
    }
}
