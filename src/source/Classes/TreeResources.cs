/*
 * Answers resource requests made by this assembly through a lookup table built on first use.
 * RegisterResolver hooks AppDomain.ResourceResolve; the handler ignores other requesting
 * assemblies and re-entrant calls, then Resolve loads the matching entry or returns null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

internal static partial class EmbeddedResources // Treeview resources
{
    private static readonly Assembly assembly;
    private static volatile Dictionary<string, ResourceEntry> entries;
    /// <summary>
    /// Per-thread flag set while Resolve runs, so a resolve request raised during loading returns
    /// null instead of recursing.
    /// </summary>
    [ThreadStatic]
    private static bool resolving;

    static EmbeddedResources() { assembly = typeof(EmbeddedResources).Assembly; }

    internal static void RegisterResolver() { AppDomain.CurrentDomain.ResourceResolve += OnResourceResolve; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static Assembly OnResourceResolve(object sender, ResolveEventArgs e) { if ((object)e.RequestingAssembly != (object)assembly) return null; if (resolving) return null; return Resolve(e.Name); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static Assembly Resolve(string name) { try { resolving = true; LoadEntries(); if (!entries.TryGetValue(name, out var resource)) return null; return resource.Load(); } finally { resolving = false; } }

    /// <summary>
    /// Double-checked build under a lock on the assembly; the volatile field is assigned only after
    /// the table is filled, so readers see no partial table.
    /// </summary>
    private static void LoadEntries()
    {
        if (entries is null)
        {
            var owner = assembly;
            Monitor.Enter(owner);
            try
            {
                if (entries is null)
                {
                    var value = ResourceStrings.Get(-552947448);
                    // Entries are split on ':' and each entry on '|': the first field is the file
                    // name and the rest are names mapped to it, so "a|x|y" maps x and y to one
                    // entry. A duplicate name makes Add throw, leaving entries null.
                    var rs = value.Split(new char[] { ':' });
                    var ct = new Dictionary<string, ResourceEntry>(10, StringComparer.Ordinal);
                    for (var i = 0; i < rs.Length; i++)
                    {
                        var vs = rs[i].Split(new char[] { '|' });
                        var resource = new ResourceEntry(vs[0]);
                        for (var j = 1; j < vs.Length; j++)
                        {
                            var key = vs[j];
                            ct.Add(key, resource);
                        }
                    }
                    entries = ct;
                }
            }
            finally { Monitor.Exit(owner); }
        }
    }

    private sealed partial class ResourceEntry
    {
        private readonly string fileName;
        private volatile Assembly loadedAssembly;

        internal ResourceEntry(string fileName) { this.fileName = fileName; }
    }
}
