using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using LitJson;

/// <summary>
/// Caches online translations of UI strings. Unknown text is returned unchanged at first and
/// queued. A single coroutine works through the queue one request at a time.
/// </summary>
public static class Translate
{
    static Dictionary<string, string> translates;
    static Queue<string> toTranslate;
    static int clearCount;

    public static string toLang;

    static Translate()
    {
        translates = new Dictionary<string, string>();
        toTranslate = new Queue<string>();

        toLang = string.Empty;

        Game.OnRestStaticValue += Game_OnRestStaticValue;
    }

    static void Game_OnRestStaticValue()
    {
        toLang = string.Empty;
        Clear();
    }

    public static string GetTranslate(string text)
    {
        string result;

        if (!translates.TryGetValue(text, out result))
        {
            result = text;
            if (!toTranslate.Contains(result))
            {
                toTranslate.Enqueue(result);
                // Starts the coroutine only when the queue goes from empty to one item. Otherwise
                // the coroutine already running will reach the new entry.
                if (toTranslate.Count == 1)
                    Game.game.StartCoroutine(_Translate());
            }
        }
        return result;
    }

    public static void Remove(string text)
    {
        translates.Remove(text);
        if (toTranslate.Contains(text))
        {
            // Rebuilds the queue without the text, but keeps the head: its request is running and
            // the coroutine dequeues it when the request finishes.
            toTranslate = new Queue<string>(toTranslate.Where((queued, index) => index == 0 || queued != text));
        }
    }
    public static void Clear()
    {
        translates.Clear();
        toTranslate.Clear();
        clearCount++;
    }


    static IEnumerator _Translate()
    {
        int run = clearCount;
        string text = toTranslate.Peek();
        string q = WWW.EscapeURL(text);
        WWW http = new WWW("https://ajax.googleapis.com/ajax/services/language/translate?v=1.0&q=" + q + "&langpair=%7C" + toLang);

        yield return http;

        // A Clear during the request has emptied the queue; the reply is dropped, and a text asked
        // for since then has started its own coroutine.
        if (run != clearCount)
        {
            http.Dispose();
            yield break;
        }

        try
        {
            JsonData json = JsonMapper.ToObject(http.text);
            translates[text] = json["responseData"]["translatedText"].ToString();
        }
        catch (Exception err)
        {
            Debug.Log(err);
        }
        http.Dispose();

        // The head is dequeued only after the request finishes, so the queue stays non-empty while
        // a request is active. Failed lookups are not cached and are queued again the next time
        // they are requested.
        toTranslate.Dequeue();
        if (toTranslate.Count > 0)
            Game.game.StartCoroutine(_Translate());
    }
}
