// Stand-in for the AnimSystem plug-in (MyUnityFrameWork): UguiMove slides a UI object to a point over time.
using System.Collections.Generic;
using UnityEngine;

public enum InterpType
{
    Default,
    OutQuart,
}

public enum RepeatType
{
    Once,
}

public delegate void AnimCallBack(params object[] arg);

public class AnimSystem : MonoBehaviour
{
    class Move
    {
        public GameObject obj;
        public Vector3 from;
        public Vector3 to;
        public float time;
        public float delay;
        public float elapsed;
        public InterpType interp;
        public AnimCallBack callBack;
        public object[] parameter;
    }

    static AnimSystem instance;
    static readonly List<Move> moves = new List<Move>();

    public static void UguiMove(GameObject animObject, Vector3? from, Vector3 to, float time = 0.5f, float delayTime = 0, InterpType interp = InterpType.Default, bool IsIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1, AnimCallBack callBack = null, object[] parameter = null)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("[AnimSystem]");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<AnimSystem>();
            moves.Clear();
        }
        // A later move of the same object replaces the running one.
        moves.RemoveAll(m => m.obj == animObject);
        Vector3 start = from.HasValue ? from.Value : animObject.transform.localPosition;
        animObject.transform.localPosition = start;
        moves.Add(new Move { obj = animObject, from = start, to = to, time = time, delay = delayTime, interp = interp, callBack = callBack, parameter = parameter });
    }

    void Update()
    {
        foreach (Move m in moves.ToArray())
        {
            if (m.obj == null)
            {
                moves.Remove(m);
                continue;
            }
            m.elapsed += Time.deltaTime;
            if (m.elapsed < m.delay)
            {
                continue;
            }
            float t = m.time <= 0 ? 1 : Mathf.Clamp01((m.elapsed - m.delay) / m.time);
            float k = m.interp == InterpType.OutQuart ? 1 - Mathf.Pow(1 - t, 4) : t;
            m.obj.transform.localPosition = Vector3.Lerp(m.from, m.to, k);
            if (t >= 1)
            {
                moves.Remove(m);
                if (m.callBack != null)
                {
                    m.callBack(m.parameter);
                }
            }
        }
    }
}
