// Stand-in for xLua (namespace XLua): the [CSharpCallLua] marker on delegate types that Lua functions are turned into.
using System;

namespace XLua
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class CSharpCallLuaAttribute : Attribute
    {
    }
}
