/*
 * Builds numeric string IDs from days since construction plus HHmmssfff, appending a counter digit
 * string when several IDs fall in the same millisecond.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// 唯一ID生成
/// </summary>
public class RGRandom
{
    readonly DateTime _baseDate = DateTime.Today;

    readonly IDictionary<long, IList<long>> _cache =
        new Dictionary<long, IList<long>>();

    /// <summary>
    /// Days since the day this instance was made, followed by HHmmssfff. For example, day 0 at 13:05:07.123
    /// gives 130507123 once parsed.
    /// </summary>
    public string NewId() {
        string hms = DateTime.Now.ToString("HHmmssfff");
        int ds = (DateTime.Today - _baseDate).Days;
        var current = long.Parse(string.Format("{0}{1}", ds, hms));

        return IdGeneratorHelper.NewId(_cache, current);
    }
}

static class IdGeneratorHelper
{
    public static string NewId(
        IDictionary<long, IList<long>> cache, long current) {
        // A newer timestamp drops the old entries, so the cache only ever holds the latest
        // timestamp.
        if (cache.Any() && cache.Keys.Max() < current) {
            cache.Clear();
        }

        if (!cache.Any()) {
            cache.Add(current, new List<long>());
        }

        string t; long c;

        // First call for a timestamp stores 0 and returns it bare, such as "130507123"; the second
        // returns "1305071230", the third "1305071231".
        if (cache[current].Any()) {
            c = cache[current].Max();
            cache[current].Add(c + 1);
            t = c.ToString(CultureInfo.InvariantCulture);
        }
        else {
            cache[current].Add(0);
            t = string.Empty;
        }

        string id = string.Format("{0}{1}", current, t);
        // The ulong round trip drops leading zeros, so day 0 with "0130507123" gives "130507123".
        return ulong.Parse(id).ToString();
    }
}
