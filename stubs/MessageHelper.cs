// Stand-in for the game's message bus (global namespace, as the game's scripts use it): listeners by
// message name, called on a broadcast.
using System;
using System.Collections.Generic;
using System.Linq;

public delegate void MessageHandler();

public delegate void MessageHandler<T>(T arg);

public static class MessageHelper
{
    static readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

    public static void AddListener(string name, MessageHandler handler)
    {
        Listeners(name).Add(handler);
    }

    public static void AddListener<T>(string name, MessageHandler<T> handler)
    {
        Listeners(name).Add(handler);
    }

    /// <summary>
    /// Removes one listener equal to the handler: a new delegate over the same method and target
    /// removes the one that was added.
    /// </summary>
    public static void RemoveListener(string name, Delegate handler)
    {
        Listeners(name).Remove(handler);
    }

    public static void BroadcastMsg(string name)
    {
        foreach (var handler in Listeners(name).OfType<MessageHandler>().ToArray())
        {
            handler();
        }
    }

    /// <summary>
    /// Calls the listeners that take one argument of type T.
    /// </summary>
    public static void BroadcastMsg<T>(string name, T arg)
    {
        foreach (var handler in Listeners(name).OfType<MessageHandler<T>>().ToArray())
        {
            handler(arg);
        }
    }

    static List<Delegate> Listeners(string name)
    {
        if (!listeners.TryGetValue(name, out var list))
        {
            listeners[name] = list = new List<Delegate>();
        }
        return list;
    }
}
