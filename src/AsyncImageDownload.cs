using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Avatar images by url. Nothing is downloaded here: each url gets one blank placeholder sprite,
/// kept for later calls.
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
        Sprite sprite;
        if (!cache.TryGetValue(url, out sprite))
        {
            sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            sprite.name = url;
            cache[url] = sprite;
        }
        image.sprite = sprite;
    }
}
