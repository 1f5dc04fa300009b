/*
 * Checks two engine behaviours through the test host. The first is an async coroutine that hops
 * between a worker thread and the Unity main thread. The second is a component that writes a
 * version preference into the persisted prefs file. Both tests advance time only through Frames.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using CielaSpike;
using UnityEngine;
using Xunit;

public class RoutineTests : EngineTest
{
    public class Runner : MonoBehaviour { }

    [Fact]
    public void AsyncRoutineRunsItsWorkerPartsOffTheMainThread()
    {
        // The test thread counts as Unity's main thread, so each step records whether it ran on
        // it.
        int main = Thread.CurrentThread.ManagedThreadId;
        var steps = new List<string>();
        IEnumerator Routine()
        {
            steps.Add("start:" + (Thread.CurrentThread.ManagedThreadId == main));
            yield return Ninja.JumpToUnity;
            steps.Add("unity:" + (Thread.CurrentThread.ManagedThreadId == main) + ":" + Time.frameCount);
            yield return Ninja.JumpBack;
            steps.Add("back:" + (Thread.CurrentThread.ManagedThreadId == main));
            yield return Ninja.JumpToUnity;
            steps.Add("end:" + (Thread.CurrentThread.ManagedThreadId == main));
        }
        var runner = new GameObject("runner").AddComponent<Runner>();

        runner.StartCoroutineAsync(Routine(), out Task task);
        // Four frames cover the start and both jumps back to Unity; the expected list puts the
        // first Unity step in frame 1.
        Frames(4);

        Assert.Equal(new[] { "start:False", "unity:True:1", "back:False", "end:True" }, steps);
    }

    [Fact]
    public void VersionSetWritesTheVersionPreference()
    {
        new GameObject("version").AddComponent<VersionSet>();
        Frames(1);
        Assert.Equal("1.0", PlayerPrefs.GetString("Ver"));
        Assert.Contains("\"Ver\"", System.IO.File.ReadAllText(System.IO.Path.Combine(PlayerLoop.PersistentDataPath, "PlayerPrefs.json")));
    }
}
