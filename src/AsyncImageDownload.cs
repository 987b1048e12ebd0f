using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Avatar images by url: the bytes are fetched off the main thread, the sprite is made from them on
/// the main thread (a coroutine of the image) and kept per url. An empty url or a failed download
/// leaves the image as it is.
/// </summary>
public class AsyncImageDownload
{
    static AsyncImageDownload instance;

    public static AsyncImageDownload Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AsyncImageDownload();
            }
            return instance;
        }
    }

    readonly Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();

    public void SetAsyncImage(string url, Image image)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        Sprite sprite;
        if (cache.TryGetValue(url, out sprite))
        {
            image.sprite = sprite;
        }
        else
        {
            image.StartCoroutine(Download(url, image));
        }
    }

    IEnumerator Download(string url, Image image)
    {
        byte[] data = null;
        bool done = false;
        ThreadPool.QueueUserWorkItem(state =>
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    data = client.DownloadData(url);
                }
            }
            catch (WebException) { }
            done = true;
        });
        while (!done)
        {
            yield return null;
        }
        Texture2D texture = new Texture2D(2, 2);
        if (data == null || !texture.LoadImage(data))
        {
            yield break;
        }
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        sprite.name = url;
        cache[url] = sprite;
        image.sprite = sprite;
    }
}
