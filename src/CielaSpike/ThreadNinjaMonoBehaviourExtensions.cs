/*
 * Extension methods that wrap an enumerator in a Task and start that Task as a Unity coroutine on
 * the given behaviour; the second overload does the same but discards the Task handle.
 */
using UnityEngine;
using System.Collections;

namespace CielaSpike{


	public static class ThreadNinjaMonoBehaviourExtensions  {
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine,out Task task)
		{
			task=new Task(routine);
			return behaviour.StartCoroutine(task);
		}
		
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
		{
			Task task;
			return StartCoroutineAsync(behaviour,routine,out task);
		}
	}

}
