// Stand-in for xLua (namespace XLua): LuaEnv, the Lua state, handing on to the MoonSharp interpreter.
using System.Reflection;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Platforms;

namespace XLua
{
    public class LuaEnv
    {
        internal readonly Script script;

        static LuaEnv()
        {
            // MoonSharp takes any loaded UnityEngine.* type (here: the engine stand-in) to mean it runs inside
            // Unity, and then loads scripts through Unity's asset API and sends print nowhere. This is plain .NET:
            // record the platform detection as done, not Unity, before the interpreter starts.
            const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            typeof(PlatformAutoDetector).GetProperty("IsRunningOnClr4", all).SetValue(null, true);
            typeof(PlatformAutoDetector).GetField("m_AutoDetectionsDone", all).SetValue(null, true);
            // C# objects handed to Lua become userdata whose methods, fields and properties Lua can use.
            UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;
            CustomConvertersCollection c = Script.GlobalOptions.CustomConverters;
            // A Lua function or table given to a C# object-typed slot arrives as LuaFunction / LuaTable, as in xLua.
            c.SetScriptToClrCustomConversion(DataType.Function, typeof(object), v => new LuaFunction(v.Function));
            c.SetScriptToClrCustomConversion(DataType.Table, typeof(object), v => new LuaTable(v.Table));
            c.SetClrToScriptCustomConversion(typeof(LuaFunction), (s, o) => DynValue.NewClosure(((LuaFunction)o).fn));
            c.SetClrToScriptCustomConversion(typeof(LuaTable), (s, o) => DynValue.NewTable(((LuaTable)o).table));
        }

        public LuaEnv()
        {
            script = new Script(CoreModules.Preset_Complete);
            Global = new LuaTable(script.Globals);
        }

        public LuaTable Global { get; private set; }

        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            return Lua.ToArray(script.DoString(chunk, env == null ? null : env.table, chunkName));
        }
    }
}
