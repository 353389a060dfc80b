/*
 * The game's event with one argument; same rules as SafeEvent.
 */
using System;
using System.Collections.Generic;

public class SafeEvent<T>
{
    private readonly List<Action<T>> _listeners = new List<Action<T>>();

    public void AddListener(Action<T> listener)
    {
        if (listener != null && !_listeners.Contains(listener))
        {
            _listeners.Add(listener);
        }
    }

    public void RemoveListener(Action<T> listener)
    {
        _listeners.Remove(listener);
    }

    public void Invoke(T arg)
    {
        if (_listeners.Count == 0)
        {
            return;
        }

        Action<T>[] listeners = _listeners.ToArray();
        for (int i = 0; i < listeners.Length; i++)
        {
            // Removed by an earlier listener of this call
            if (_listeners.Contains(listeners[i]))
            {
                listeners[i](arg);
            }
        }
    }
}
