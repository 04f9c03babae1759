/*
 * Coroutine wrappers over UnityWebRequest for GET, POST, PUT and DELETE with JSON bodies, plus
 * JsonUtility parsing helpers. Each request method runs under StartCoroutine, yields until the
 * request completes, passes the result to the optional callback and then disposes the request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class API {

    /// <summary>
    /// Read once: the PELMELIX_API_EDITOR environment variable when it is non-empty, otherwise the
    /// built-in default.
    /// </summary>
    public static string BASE_URL = !string.IsNullOrEmpty (Environment.GetEnvironmentVariable("PELMELIX_API_EDITOR")) ? Environment.GetEnvironmentVariable("PELMELIX_API_EDITOR") : "https://api-editor.example";

    public class WebRequestResult {

        private UnityWebRequest request;
        private string uncompressedContent;

        public WebRequestResult (UnityWebRequest result) {
            request = result;

            uncompressedContent = null;
            // The body is inflated at construction only when the custom Pelmelix-Encoding response
            // header says gzip; otherwise Content returns the handler's raw text.
            if ("gzip".Equals(result.GetResponseHeader ("Pelmelix-Encoding"))) {
                uncompressedContent = CompressUtils.uncompressGZipJson (result.downloadHandler.data);
            }
        }

        public UnityWebRequest Request {
            get {
                return request;    
            }
        }

        public string Content {
            get {
                // HTTP error statuses still expose their body; connection and processing failures
                // give null.
                if (request.result == UnityWebRequest.Result.ProtocolError || request.result == UnityWebRequest.Result.Success) {
                    if (uncompressedContent == null) {
                        return request.downloadHandler.text;
                    }

                    return uncompressedContent;
                }
                return null;
            }
        }
    }

    [Serializable]
    private class Wrapper<T> {
        public T[] array;
    }

    public static IEnumerator GetHttp (string uri, Action<WebRequestResult> callback = null) {

        using (UnityWebRequest www = UnityWebRequest.Get(uri)) {
            // Asks the server for a gzip body. The callback must read Content before returning,
            // since the request is disposed after it.
            www.SetRequestHeader ("Pelmelix-Encoding", "gzip");

            yield return www.SendWebRequest();

            WebRequestResult webRequestResult = new WebRequestResult (www);
            if (callback != null) {
                callback (webRequestResult);
            }
        }
    }

    public static IEnumerator PostHttp(string uri, string payload, Action<UnityWebRequest> callback = null)
    {
        using (var www = UnityWebRequest.Put(uri, payload))
        {
            // Put attaches the payload as a raw body; changing the method to POST sends it
            // unchanged rather than form-encoded.
            www.method = "POST";
            www.SetRequestHeader("Content-Type", "application/json");
            
            yield return www.SendWebRequest();
            
            if (callback != null) {
                callback(www);
            }
        }
    }

    public static IEnumerator PutHttp(string uri, string payload, Action<UnityWebRequest> callback = null)
    {
        using (UnityWebRequest www = UnityWebRequest.Put(uri, payload))
        {
            www.SetRequestHeader("Content-Type", "application/json");

            yield return www.SendWebRequest();

            if (callback != null) {
                callback(www);
            }
        }
    }

    public static IEnumerator DeleteHttp(string uri, Action<UnityWebRequest> callback = null)
    {
        using (var www = UnityWebRequest.Delete(uri))
        {
            yield return www.SendWebRequest();

            if (callback != null) {
                callback(www);
            }
        }
    }

    public static T getJson<T> (string json) {
        return JsonUtility.FromJson<T> (json);
    }

    public static List<T> getJsonArray<T>(string json) {
        // JsonUtility cannot parse a top-level array, so the text is wrapped in Wrapper's field:
        // [1,2] becomes { "array": [1,2]}.
        return new List<T>(JsonUtility.FromJson<Wrapper<T>>("{ \"array\": " + json + "}").array);
    }
}
