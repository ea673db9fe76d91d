/*
 * Type-keyed publish/subscribe hub shared through one static instance. Each message type maps to a
 * list of handlers, each tagged with a Guid token so a group can be counted or removed together.
 * Publishing invokes a locked snapshot of the handlers. A separate pending list holds at most one
 * queued message per exact type until FlushPending delivers them.
 */
using Axtra3D.Bridge.SDK;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

internal sealed class MessageBus : EventBus {
    private readonly System.Collections.Concurrent.ConcurrentDictionary<System.Type, System.Collections.Generic.List<TaggedPayload>> subscribers = new();
    private List<ConnectionBase> pending = new();
    private static readonly EventBus instance = new MessageBus();
    public static EventBus GetInstance() => instance;
    public void Publish<T>(T message) where T : ConnectionBase {
        // The key is the generic argument, not the runtime type, so a derived message published as
        // its base type reaches only the base type's subscribers.
        if (subscribers.TryGetValue(typeof(T), out System.Collections.Generic.List<TaggedPayload> handlers)) {
            foreach (TaggedPayload handler in Snapshot(handlers)) {
                ((System.Action<T>)handler.GetPayload()).Invoke(message);
            }
        }
    }
    public void EnqueueUnique<T>(T message) where T : ConnectionBase {
        // Matches the exact runtime type, so a queued subclass message doesn't block a base-type
        // one. A second message of a type already pending is dropped, not swapped in.
        if (pending.Where(j => j.GetType().Equals(typeof(T))).Count() == 0) {
            pending.Add(message);
        }
    }
    public int GetPendingCount() {
        int count = pending.Count;
        return count;
    }
    public void ClearPending() {
        pending.Clear();
    }
    /// <summary>
    /// The token groups subscriptions for UnsubscribeByToken and CountByToken; one handler may be
    /// added more than once.
    /// </summary>
    public void Subscribe<T>(System.Action<T> handler, System.Guid token = new System.Guid()) where T : ConnectionBase {
        System.Collections.Generic.List<TaggedPayload> handlers = subscribers.GetOrAdd(typeof(T), type => new System.Collections.Generic.List<TaggedPayload>());
        // The list is locked on add, removal and every copy.
        lock (handlers) {
            handlers.Add(new TaggedPayload(handler, token));
        }
    }
    public void Unsubscribe<T>(System.Action<T> handler) where T : ConnectionBase {
        if (subscribers.TryGetValue(typeof(T), out System.Collections.Generic.List<TaggedPayload> handlers)) {
            lock (handlers) {
                // A copy is walked so entries can be removed from the live list inside the loop.
                foreach (TaggedPayload entry in handlers.ToList()) {
                    // Delegate equality compares method and target, so every entry with an equal
                    // handler is removed, duplicates included.
                    if ((System.Action<T>)entry.GetPayload() == handler) {
                        handlers.Remove(entry);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Removes the token's entries under every message type, not just one.
    /// </summary>
    public void UnsubscribeByToken(System.Guid token) {
        foreach (KeyValuePair<System.Type,List<TaggedPayload>> pair in subscribers) {
            lock (pair.Value) {
                foreach (TaggedPayload entry in pair.Value.ToList()) {
                    if (entry.GetIdentifier().Equals(token)) {
                        pair.Value.Remove(entry);
                    }
                }
            }
        }
    }
    public int CountByToken(System.Guid token) {
        int count = 0;
        foreach (KeyValuePair<System.Type, List<TaggedPayload>> pair in subscribers) {
            foreach (TaggedPayload entry in Snapshot(pair.Value)) {
                if (entry.GetIdentifier().Equals(token)) {
                    count = count + 1;
                }
            }
        }
        return count;
    }
    public void ClearSubscribers() {
        subscribers.Clear();
    }
    /// <summary>
    /// Only pending messages whose exact type is T are delivered, each to every handler in the
    /// snapshot. The final Clear empties the whole list, so messages of other types, and T messages
    /// with no subscribers, are discarded undelivered.
    /// </summary>
    public void FlushPending<T>() {
        foreach (ConnectionBase item in pending.ToList()) {
            if (item.GetType() == typeof(T)) {
                T message = (T)(object)item;
                if (subscribers.TryGetValue(typeof(T), out List<TaggedPayload> handlers)) {
                    TaggedPayload[] snapshot = Snapshot(handlers);
                    for (int i = 0; i < snapshot.Length; i++) {
                        TaggedPayload handler = snapshot[i];
                        pending.Remove(item);
                        ((System.Action<T>)handler.GetPayload()).Invoke(message);
                    }
                }
            }
        }
        pending.Clear();
    }
    /// <summary>
    /// Copies a handler list under the lock that Subscribe and the removals take, so it can be
    /// walked while other threads change it.
    /// </summary>
    private static TaggedPayload[] Snapshot(List<TaggedPayload> handlers) {
        lock (handlers) {
            return handlers.ToArray();
        }
    }
}
