// Stand-in for xLua (namespace XLua): the value conversion between C# and Lua (MoonSharp DynValues) behind LuaTable/LuaFunction.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MoonSharp.Interpreter;

namespace XLua
{
    internal static class Lua
    {
        // t[key] as Lua's indexing does it: the raw value, else the metatable's __index (table or function).
        internal static DynValue Index(Table t, DynValue key)
        {
            while (true)
            {
                DynValue v = t.Get(key);
                if (!v.IsNil() || t.MetaTable == null)
                    return v;
                DynValue idx = t.MetaTable.Get("__index");
                if (idx.Type == DataType.Function)
                    return First(idx.Function.Call(DynValue.NewTable(t), key));
                if (idx.Type != DataType.Table)
                    return v;
                t = idx.Table;
            }
        }

        internal static object ToClr(DynValue v, Type type)
        {
            if (v.IsNil())
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (v.Type == DataType.Function && typeof(Delegate).IsAssignableFrom(type))
                return MakeDelegate(type, v.Function);
            if (v.Type == DataType.Function && type.IsAssignableFrom(typeof(LuaFunction)))
                return new LuaFunction(v.Function);
            if (v.Type == DataType.Table && type.IsAssignableFrom(typeof(LuaTable)))
                return new LuaTable(v.Table);
            return v.ToObject(type);
        }

        internal static object[] ToArray(DynValue r)
        {
            if (r.Type == DataType.Void)
                return new object[0];
            if (r.Type == DataType.Tuple)
                return r.Tuple.Select(x => ToClr(x, typeof(object))).ToArray();
            return new object[] { ToClr(r, typeof(object)) };
        }

        static DynValue First(DynValue r)
        {
            if (r.Type == DataType.Tuple)
                return r.Tuple.Length > 0 ? r.Tuple[0] : DynValue.Nil;
            return r.Type == DataType.Void ? DynValue.Nil : r;
        }

        // A delegate of the asked type whose body boxes its arguments and calls the Lua function with them.
        static Delegate MakeDelegate(Type type, Closure fn)
        {
            MethodInfo invoke = type.GetMethod("Invoke");
            ParameterExpression[] ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression args = Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object))));
            MethodInfo callAs = typeof(Lua).GetMethod(nameof(CallAs), BindingFlags.NonPublic | BindingFlags.Static);
            Expression call = Expression.Call(callAs, Expression.Constant(fn), args, Expression.Constant(invoke.ReturnType, typeof(Type)));
            Expression body = invoke.ReturnType == typeof(void) ? call : Expression.Convert(call, invoke.ReturnType);
            return Expression.Lambda(type, body, ps).Compile();
        }

        static object CallAs(Closure fn, object[] args, Type returnType)
        {
            DynValue r = fn.Call(args);
            return returnType == typeof(void) ? null : ToClr(First(r), returnType);
        }
    }
}
