/*
 * The game's event with two arguments; same rules as SafeEvent.
 */
using System;
using System.Collections.Generic;

public class SafeEvent<T1, T2>
{
    private readonly List<Action<T1, T2>> _listeners = new List<Action<T1, T2>>();

    public void AddListener(Action<T1, T2> listener)
    {
        if (listener != null && !_listeners.Contains(listener))
        {
            _listeners.Add(listener);
        }
    }

    public void RemoveListener(Action<T1, T2> listener)
    {
        _listeners.Remove(listener);
    }

    public void Invoke(T1 arg1, T2 arg2)
    {
        if (_listeners.Count == 0)
        {
            return;
        }

        Action<T1, T2>[] listeners = _listeners.ToArray();
        for (int i = 0; i < listeners.Length; i++)
        {
            // Removed by an earlier listener of this call
            if (_listeners.Contains(listeners[i]))
            {
                listeners[i](arg1, arg2);
            }
        }
    }
}
