/*
 * Wraps a Scorpio script function in a typed .NET delegate for the UI event and ResManager
 * callback types handled here, so scripts can be attached to those callbacks.
 */
using UnityEngine;

public class DelegateFactory : Scorpio.Userdata.DelegateTypeFactory
{
	/// <summary>
	/// Compares the requested type exactly against twelve delegate types; each wrapper forwards its
	/// arguments to func.call in the same order and ignores any return value.
	/// </summary>
	public System.Delegate CreateDelegate(System.Type type, Scorpio.ScriptFunction func)
	{
		if(type == typeof(UIEventListener.VoidDelegate))
		{
			// The lambda captures func, so the script function stays reachable for as long as the
			// delegate is referenced.
			return new UIEventListener.VoidDelegate((go) => {
				func.call(go);
			});
		}
		if(type == typeof(UIEventListener.BoolDelegate))
		{
			return new UIEventListener.BoolDelegate((go,state) => {
				func.call(go,state);
			});
		}
		if(type == typeof(UIEventListener.FloatDelegate))
		{
			return new UIEventListener.FloatDelegate((go,delta) => {
				func.call(go,delta);
			});
		}
		if(type == typeof(UIEventListener.VectorDelegate))
		{
			return new UIEventListener.VectorDelegate((go,delta) => {
				func.call(go,delta);
			});
		}
		if(type == typeof(UIEventListener.ObjectDelegate))
		{
			return new UIEventListener.ObjectDelegate((go,draggedObject) => {
				func.call(go,draggedObject);
			});
		}
		if(type == typeof(UIEventListener.KeyCodeDelegate))
		{
			return new UIEventListener.KeyCodeDelegate((go,key) => {
				func.call(go,key);
			});
		}
		if(type == typeof(UIGrid.OnReposition))
		{
			return new UIGrid.OnReposition(() => {
				func.call();
			});
		}
		if(type == typeof(SpringPanel.OnFinished))
		{
			return new SpringPanel.OnFinished(() => {
				func.call();
			});
		}
		if(type == typeof(ResManager.voidDelegate))
		{
			return new ResManager.voidDelegate(() => {
				func.call();
			});
		}
		if(type == typeof(ResManager.goDelegate))
		{
			return new ResManager.goDelegate((go) => {
				func.call(go);
			});
		}
		if(type == typeof(ResManager.comDelegate))
		{
			return new ResManager.comDelegate((go,com) => {
				func.call(go,com);
			});
		}
		if(type == typeof(EventDelegate.Callback))
		{
			return new EventDelegate.Callback(() => {
				func.call();
			});
		}
		// Any other type, including another delegate type with the same signature, gets null.
		return null;
	}
}
