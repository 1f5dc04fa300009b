// Stand-in for xLua (namespace XLua): LuaTable, a Lua table (a MoonSharp Table) read and written from C#.
using MoonSharp.Interpreter;

namespace XLua
{
    public class LuaTable
    {
        internal readonly Table table;

        internal LuaTable(Table table)
        {
            this.table = table;
        }

        public void Get<TKey, TValue>(TKey key, out TValue value)
        {
            value = (TValue)Lua.ToClr(Lua.Index(table, DynValue.FromObject(table.OwnerScript, key)), typeof(TValue));
        }

        // "a.b.c": each part indexes the table found so far; a missing step gives default(T).
        public T GetInPath<T>(string path)
        {
            DynValue v = DynValue.NewTable(table);
            foreach (string part in path.Split('.'))
            {
                if (v.Type != DataType.Table)
                    return default(T);
                v = Lua.Index(v.Table, DynValue.NewString(part));
            }
            return (T)Lua.ToClr(v, typeof(T));
        }

        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            table.Set(DynValue.FromObject(table.OwnerScript, key), DynValue.FromObject(table.OwnerScript, value));
        }
    }
}
