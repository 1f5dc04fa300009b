// Stand-in for xLua (namespace XLua): LuaFunction, a Lua function (a MoonSharp Closure) called from C#.
using MoonSharp.Interpreter;

namespace XLua
{
    public class LuaFunction
    {
        internal readonly Closure fn;

        internal LuaFunction(Closure fn)
        {
            this.fn = fn;
        }

        // Arguments become Lua values (C# objects as userdata); the results come back as one object each.
        public object[] Call(params object[] args)
        {
            return Lua.ToArray(fn.Call(args ?? new object[0]));
        }
    }
}
