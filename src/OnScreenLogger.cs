using UnityEngine;
using System.Collections.Generic;

// This script can be used to log things to the screen so that they can be viewed in-game
public class OnScreenLogger : MonoBehaviour
{
    /// <summary>
    /// Holds the most recent instance to run Awake. LogMessage does nothing while it is null.
    /// </summary>
    private static OnScreenLogger instance;

    // rendering
    private const int DebugLayer = 10;
    private const int LogWidth = 300;
    private const int LogHeight = 24;
    private const int MarginBottom = 100;
    private const int MarginLeft = 100;

    // logging
    private class Log
    {
        public GUIText mLog;
        public float mTime;

        public Log(GUIText log, float time)
        {
            mLog = log;
            mTime = time;
        }
    }
    private List<Log> mLogs = new List<Log>();
    private const float LogLifetime = 5.0f;
    private const float LogStartFadingTime = 4.0f;
    private const int LogFontSize = 18;

    public static void LogMessage(string text, Color color)
    {
        if(instance != null)
        {
            GUIText log = instance.InsertLog();
            log.text = text;
            log.color = color;
        }
    }

    void Awake()
    {
        // The last logger to wake replaces any earlier one.
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    // Update is called once per frame
    void Update()
    {
        // remove old logs
        List<Log> removeList = new List<Log>();
        float deltaTime = Time.deltaTime;
        foreach (Log log in mLogs)
        {
            log.mTime += deltaTime;

            // check if the log should be removed
            if (log.mTime > LogLifetime)
            {
                // Removal is deferred to the second loop because changing mLogs inside its own
                // foreach throws.
                removeList.Add(log);
                continue;
            }

            // check if the log should fade
            if (log.mTime > LogStartFadingTime)
            {
                Color color = log.mLog.color;
                // Alpha falls linearly from 1 to 0 over the final second. At mTime 4.5 it is 1 -
                // (4.5 - 4) / (5 - 4) = 0.5.
                color.a = 1.0f - (log.mTime - LogStartFadingTime) / (LogLifetime - LogStartFadingTime);
                log.mLog.color = color;
            }
        }

        // remove all logs that are too old
        foreach (Log log in removeList)
        {
            Destroy(log.mLog.gameObject);
            mLogs.Remove(log);
        }
    }

    GUIText InsertLog()
    {
        // move all other logs one line up
        foreach (Log log in mLogs)
        {
            Vector3 pos = log.mLog.transform.position;
            // Positions are screen fractions, so one line is LogHeight / Screen.height. At 1080
            // pixels high that is 24 / 1080 ≈ 0.022.
            pos.y += (float)LogHeight / Screen.height;
            log.mLog.transform.position = pos;
        }

        // create new log
        GUIText logText = (new GameObject("Log", new System.Type[]{typeof(GUIText)})).GetComponent<GUIText>();
        logText.gameObject.layer = 11;
        logText.fontSize = LogFontSize;
        logText.gameObject.hideFlags = HideFlags.HideInHierarchy;//hidden object
        GameUtility.Parent(logText.transform, this.transform);
        mLogs.Add(new Log(logText, 0.0f));

        Vector2 offset = new Vector2(MarginLeft, MarginBottom);
        // Each new log starts at the bottom-left margin. At 1920x1080 that is about (0.052,
        // 0.093).
        logText.transform.position = new Vector3(offset.x / Screen.width, offset.y / Screen.height);
        return logText;
    }
}
