using System;
using System.Collections.Generic;

/// <summary>
/// Named events without arguments. Listeners run in the order they were added.
/// </summary>
public class Messenger
{
    private static Dictionary<string, List<Action>> m_listeners = new Dictionary<string, List<Action>>();

    public static void AddListener(string eventName, Action handler)
    {
        List<Action> list;
        if (!m_listeners.TryGetValue(eventName, out list))
        {
            list = new List<Action>();
            m_listeners[eventName] = list;
        }
        list.Add(handler);
    }

    public static void RemoveListener(string eventName, Action handler)
    {
        List<Action> list;
        if (m_listeners.TryGetValue(eventName, out list))
            list.Remove(handler);
    }

    public static void DispatchEvent(string eventName)
    {
        List<Action> list;
        if (!m_listeners.TryGetValue(eventName, out list))
            return;
        // A copy is walked, so a listener may remove itself (or add others) during the dispatch.
        // One removed by an earlier listener of this dispatch is skipped.
        Action[] handlers = list.ToArray();
        foreach (Action handler in handlers)
        {
            if (list.Contains(handler))
                handler();
        }
    }
}
