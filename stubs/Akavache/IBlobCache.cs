// A small stand-in for Akavache written for this project: it stores objects as JSON in SQLite.
// Only the members that RENSARIX's portable code calls are provided.

using System;
using System.Collections.Generic;
using System.Reactive;

namespace Akavache
{
    /// <summary>
    /// Key/value object cache. Every operation does its work immediately, when it is called,
    /// and returns an already completed observable (one value, or an error).
    /// Keys are stored exactly as given; a later insert under the same key replaces the earlier one.
    /// </summary>
    public interface IBlobCache
    {
        /// <summary>Stores <paramref name="value"/> (may be null) as JSON under <paramref name="key"/>, tagged with type <typeparamref name="T"/>.
        /// <paramref name="absoluteExpiration"/> is accepted but ignored (the app never passes it).</summary>
        IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null);

        /// <summary>Reads a fresh copy of the value under <paramref name="key"/>; fails with KeyNotFoundException when missing.</summary>
        IObservable<T> GetObject<T>(string key);

        /// <summary>Reads fresh copies of the values under the given keys; keys that do not exist are left out.</summary>
        IObservable<IDictionary<string, T>> GetObjects<T>(IEnumerable<string> keys);

        /// <summary>Reads every entry that was inserted as exactly type <typeparamref name="T"/> (empty when none).</summary>
        IObservable<IEnumerable<T>> GetAllObjects<T>();

        /// <summary>Removes the entry under <paramref name="key"/>; no error when it is missing.</summary>
        IObservable<Unit> InvalidateObject<T>(string key);

        /// <summary>Removes every entry that was inserted as exactly type <typeparamref name="T"/>.</summary>
        IObservable<Unit> InvalidateAllObjects<T>();

        /// <summary>Returns all stored keys, as they were given to InsertObject.</summary>
        IObservable<IEnumerable<string>> GetAllKeys();
    }
}
