using UnityEngine;
using Scorpio;

/// <summary>
/// Hosts a Scorpio script table on a GameObject (the Scorpio counterpart of LuaComponent).
/// </summary>
public class ScriptComponent : MonoBehaviour
{
	public string package = string.Empty;
	private ScriptTable table;

	public ScriptTable Table
	{
		get { return table; }
	}

	/// <summary>
	/// A view's component names its script in package: the script's global table of that name.
	/// </summary>
	private void Awake()
	{
		if (table == null && package != string.Empty && Launch.Script != null)
		{
			table = Launch.Script.GetValue(package) as ScriptTable;
		}
	}

	/// <summary>
	/// The table's functions are called through their own script, so script is not kept.
	/// </summary>
	public void Initialize(Script script, ScriptTable table)
	{
		this.table = table;
	}

	/// <summary>
	/// args[0] is the function name and the rest its arguments, whether passed one by one or as one
	/// object[]. A table without that function is left alone; the result is the function's.
	/// </summary>
	public object CallScorpioScriptFunction(params object[] args)
	{
		if (table == null || args == null || args.Length == 0)
		{
			return null;
		}
		ScriptFunction func = table.GetValue(args[0].ToString()) as ScriptFunction;
		if (func == null)
		{
			return null;
		}
		object[] funcArgs = new object[args.Length - 1];
		System.Array.Copy(args, 1, funcArgs, 0, funcArgs.Length);
		return func.call(funcArgs);
	}
}
