// Stand-in for the Scorpio script engine's Script (Scorpio): the globals, the loaded assemblies
// and the script texts. It has no interpreter: a script's functions are C# ScorpioFunction
// delegates that the caller (a test, the host) puts into ScriptTables and sets as globals.
using System.Collections.Generic;
using System.Reflection;

namespace Scorpio
{
    /// <summary>A C# function callable from scripts; it receives the call's arguments.</summary>
    public delegate object ScorpioFunction(object[] args);

    public class Script
    {
        readonly Dictionary<string, object> globals = new Dictionary<string, object>();
        readonly List<Assembly> assemblies = new List<Assembly>();

        /// <summary>The script library's functions would be registered here; there is no interpreter to use them.</summary>
        public void LoadLibrary()
        {
        }

        /// <summary>Makes an assembly's types reachable from scripts.</summary>
        public void PushAssembly(Assembly assembly)
        {
            if (!assemblies.Contains(assembly)) assemblies.Add(assembly);
        }

        /// <summary>Sets a global; a ScorpioFunction becomes a ScriptFunction.</summary>
        public void SetObject(string name, object value)
        {
            globals[name] = ScriptObject.Store(this, value);
        }

        /// <summary>A global as a ScriptObject (tables, arrays and functions as themselves); null when unset.</summary>
        public ScriptObject GetValue(string name)
        {
            return ScriptObject.Wrap(this, globals.TryGetValue(name, out object value) ? value : null);
        }

        /// <summary>Wraps a C# value as a ScriptObject (a ScriptObject stays itself).</summary>
        public ScriptObject CreateObject(object value)
        {
            return ScriptObject.Wrap(this, ScriptObject.Store(this, value));
        }

        /// <summary>
        /// Loads the script called name: the given text, or, when it is empty, the text cached
        /// under that name (ScriptCache). The text is kept in ScriptCache under its name; it is
        /// not run, so the globals it would define are the caller's to set (SetObject).
        /// </summary>
        public void LoadStringFromCache(string name, string text, bool fromCache)
        {
            if (string.IsNullOrEmpty(text))
            {
                text = ScriptCache.Get(name);
                if (text == null) throw new KeyNotFoundException("script not cached: " + name);
            }
            ScriptCache.CacheScriptStr(name, text);
        }

        /// <summary>The interpreter's call stack; there is none, so it is empty.</summary>
        public string GetStackInfo()
        {
            return string.Empty;
        }
    }

    /// <summary>Script texts kept by name.</summary>
    public static class ScriptCache
    {
        static readonly Dictionary<string, string> scripts = new Dictionary<string, string>();

        public static void Clear()
        {
            scripts.Clear();
        }

        public static void CacheScript(string name, string text)
        {
            scripts[name] = text;
        }

        public static void CacheScriptStr(string name, string text)
        {
            scripts[name] = text;
        }

        /// <summary>The text cached under name, or null.</summary>
        public static string Get(string name)
        {
            return scripts.TryGetValue(name, out string text) ? text : null;
        }
    }
}
