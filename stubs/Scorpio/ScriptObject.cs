// Stand-in for Scorpio's script values (Scorpio): ScriptObject (a wrapped C# value), ScriptTable,
// ScriptArray and ScriptFunction (a C# ScorpioFunction delegate). C# values pass through
// unchanged: GetValue wraps them, ObjectValue and calls hand them back.
using System;
using System.Collections.Generic;
using System.Text;

namespace Scorpio
{
    public class ScriptObject
    {
        readonly object value;

        public ScriptObject(Script script, object value)
        {
            Script = script;
            this.value = value;
        }

        public Script Script { get; }

        /// <summary>The C# value (tables, arrays and functions: themselves).</summary>
        public virtual object ObjectValue => value;

        public virtual ScriptObject GetValue(object key)
        {
            throw new InvalidOperationException("GetValue on a value that is not a table or array: " + this);
        }

        public virtual object Call(params object[] args)
        {
            throw new InvalidOperationException("Call on a value that is not a function: " + this);
        }

        /// <summary>The value as JSON.</summary>
        public virtual string ToJson()
        {
            return SimpleJson.SimpleJson.SerializeObject(ObjectValue);
        }

        public override string ToString()
        {
            return value == null ? "null" : value.ToString();
        }

        /// <summary>What a table, array or global keeps for a value: a ScorpioFunction becomes a ScriptFunction.</summary>
        internal static object Store(Script script, object value)
        {
            return value is ScorpioFunction f ? new ScriptFunction(script, f) : value;
        }

        internal static ScriptObject Wrap(Script script, object value)
        {
            if (value == null) return null;
            return value as ScriptObject ?? new ScriptObject(script, value);
        }

        internal static string ToJson(object value)
        {
            return value is ScriptObject so ? so.ToJson() : SimpleJson.SimpleJson.SerializeObject(value);
        }
    }

    /// <summary>An ordered key → value table.</summary>
    public class ScriptTable : ScriptObject
    {
        readonly OrderedDictionary<object, object> values = new OrderedDictionary<object, object>();

        public ScriptTable(Script script) : base(script, null)
        {
        }

        public override object ObjectValue => this;

        /// <summary>The keys in insertion order.</summary>
        public List<object> Keys => new List<object>(values.Keys);

        public int Count()
        {
            return values.Count;
        }

        /// <summary>The value under key as a ScriptObject; null when missing.</summary>
        public override ScriptObject GetValue(object key)
        {
            return Wrap(Script, values.TryGetValue(key, out object value) ? value : null);
        }

        public void SetValue(object key, object value)
        {
            values[key] = Store(Script, value);
        }

        public override string ToJson()
        {
            StringBuilder sb = new StringBuilder("{");
            foreach (KeyValuePair<object, object> pair in values)
            {
                if (sb.Length > 1) sb.Append(',');
                sb.Append(SimpleJson.SimpleJson.SerializeObject(pair.Key.ToString())).Append(':').Append(ToJson(pair.Value));
            }
            return sb.Append('}').ToString();
        }

        public override string ToString()
        {
            return ToJson();
        }
    }

    /// <summary>A list of values.</summary>
    public class ScriptArray : ScriptObject
    {
        readonly List<object> values = new List<object>();

        public ScriptArray(Script script) : base(script, null)
        {
        }

        public override object ObjectValue => this;

        public int Count()
        {
            return values.Count;
        }

        public void Add(object value)
        {
            values.Add(Store(Script, value));
        }

        /// <summary>The element at an integer index as a ScriptObject.</summary>
        public override ScriptObject GetValue(object index)
        {
            return Wrap(Script, values[Convert.ToInt32(index)]);
        }

        public override string ToJson()
        {
            return "[" + string.Join(",", values.ConvertAll(ToJson)) + "]";
        }

        public override string ToString()
        {
            return ToJson();
        }
    }

    /// <summary>A function: a C# ScorpioFunction delegate.</summary>
    public class ScriptFunction : ScriptObject
    {
        readonly ScorpioFunction function;

        public ScriptFunction(Script script, ScorpioFunction function) : base(script, null)
        {
            this.function = function;
        }

        public override object ObjectValue => this;

        /// <summary>
        /// Calls the delegate with the arguments; plain wrapped values (CreateObject) are handed
        /// on as their C# values, tables, arrays and functions as themselves.
        /// </summary>
        public override object Call(params object[] args)
        {
            object[] values = new object[args == null ? 0 : args.Length];
            for (int i = 0; i < values.Length; i++)
            {
                object a = args[i];
                values[i] = a != null && a.GetType() == typeof(ScriptObject) ? ((ScriptObject)a).ObjectValue : a;
            }
            return function(values);
        }

        public object call(params object[] args)
        {
            return Call(args);
        }

        public override string ToString()
        {
            return "function";
        }
    }
}
