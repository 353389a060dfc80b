/*
 * The game's event without argument. A listener is kept once however often it is added.
 * Invoke calls the listeners present when it starts, skipping those removed meanwhile, so a
 * listener may add or remove listeners, or invoke this event again, while it runs.
 */
using System;
using System.Collections.Generic;

public class SafeEvent
{
    private readonly List<Action> _listeners = new List<Action>();

    public void AddListener(Action listener)
    {
        if (listener != null && !_listeners.Contains(listener))
        {
            _listeners.Add(listener);
        }
    }

    public void RemoveListener(Action listener)
    {
        _listeners.Remove(listener);
    }

    public void Invoke()
    {
        if (_listeners.Count == 0)
        {
            return;
        }

        Action[] listeners = _listeners.ToArray();
        for (int i = 0; i < listeners.Length; i++)
        {
            // Removed by an earlier listener of this call
            if (_listeners.Contains(listeners[i]))
            {
                listeners[i]();
            }
        }
    }
}
