using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks the steps of a state coroutine; OnExit ends the state.
/// </summary>
public static class CoroutineUtils
{
    public static readonly object OnEnter = new object();
    public static readonly object OnUpdate = new object();
    public static readonly object OnExit = new object();
}

/// <summary>
/// Named state coroutines on a GameObject: the states of one layer run one after another, one
/// step per frame.
/// </summary>
public static class Coroutines
{
    public static void Append(GameObject go, IEnumerable state, string name, int layer)
    {
        CoroutineStates runner = go.GetComponent<CoroutineStates>();
        if (runner == null)
            runner = go.AddComponent<CoroutineStates>();
        runner.Append(state, name, layer);
    }

    /// <summary>
    /// Drops the waiting states; the running ones too unless keepRunning.
    /// </summary>
    public static void Clear(GameObject go, bool keepRunning)
    {
        CoroutineStates runner = go.GetComponent<CoroutineStates>();
        if (runner != null)
            runner.Clear(keepRunning);
    }
}

public class CoroutineStates : MonoBehaviour
{
    class State
    {
        public string name;
        public IEnumerator steps;
    }

    SortedDictionary<int, List<State>> layers = new SortedDictionary<int, List<State>>();

    public void Append(IEnumerable state, string name, int layer)
    {
        List<State> list;
        if (!layers.TryGetValue(layer, out list))
        {
            list = new List<State>();
            layers[layer] = list;
        }
        list.Add(new State { name = name, steps = state.GetEnumerator() });
    }

    public void Clear(bool keepRunning)
    {
        foreach (List<State> list in layers.Values)
        {
            if (keepRunning && list.Count > 0)
                list.RemoveRange(1, list.Count - 1);
            else
                list.Clear();
        }
    }

    void Update()
    {
        foreach (List<State> list in new List<List<State>>(layers.Values))
        {
            if (list.Count == 0)
                continue;
            State state = list[0];
            // A step may append states or clear them.
            if (!state.steps.MoveNext() || state.steps.Current == CoroutineUtils.OnExit)
            {
                if (list.Count > 0 && list[0] == state)
                    list.RemoveAt(0);
            }
        }
    }
}
