/*
 * Exercises CoroutineManager's named and referenced launch, launch check and termination,
 * CoroutineQueue's ordering, and the SafeInvoke and Move helpers. Steps is a routine that logs its
 * start, yields null for the given number of frames and logs its end. The order of entries in the
 * shared log shows what ran, and Frames.Run advances frames to drive the routines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyvatix.Core;
using Cyvatix.Tools;
using UnityEngine;
using Xunit;

public class ToolsTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with an empty log.
    /// </summary>
    private readonly List<string> log = new List<string>();

    public ToolsTests()
    {
        Frames.Reset();
    }

    /// <summary>
    /// With frames 0 the routine logs start and end in its first step without yielding.
    /// </summary>
    private IEnumerator Steps(string name, int frames)
    {
        log.Add(name + " start");
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        log.Add(name + " end");
    }

    [Fact]
    public void CoroutineManager_NamedLaunch_RunsToEndThenCallsCompletion()
    {
        Coroutine coroutine = CoroutineManager.LaunchCoroutine("job", Steps("job", 3), () => log.Add("done"));
        Assert.True(CoroutineManager.IsCoroutineLaunched("job"));
        Assert.True(CoroutineManager.IsCoroutineLaunched(coroutine));

        // A name already in use makes the launch return null, and "again" never starts.
        Assert.Null(CoroutineManager.LaunchCoroutine("job", Steps("again", 1)));

        // Five frames are more than the three yields, so the job and its completion finish.
        Frames.Run(5);
        Assert.Equal(new[] { "job start", "job end", "done" }, log);
        Assert.False(CoroutineManager.IsCoroutineLaunched("job"));
        Assert.NotNull(CoroutineManager.LaunchCoroutine("job", Steps("next", 1)));

        // A routine that ends on its first step frees its name at once.
        CoroutineManager.LaunchCoroutine("now", Steps("now", 0), () => log.Add("now done"));
        Assert.False(CoroutineManager.IsCoroutineLaunched("now"));
        Assert.NotNull(CoroutineManager.LaunchCoroutine("now", Steps("now again", 0)));
        // Entries 0 to 3 are "job start", "job end", "done" and "next start", so the range begins
        // at index 4 and takes five.
        Assert.Equal(new[] { "now start", "now end", "now done", "now again start", "now again end" }, log.GetRange(4, 5));
    }

    [Fact]
    public void CoroutineManager_Terminate_StopsWithoutCompletion()
    {
        CoroutineManager.LaunchCoroutine("byName", Steps("byName", 3), () => log.Add("done"));
        Coroutine coroutine = CoroutineManager.LaunchCoroutine("byRef", Steps("byRef", 3), () => log.Add("done"));

        // Stopping by name and by reference both drop the completion callback as well as the rest
        // of the routine.
        CoroutineManager.TerminateCoroutine("byName");
        CoroutineManager.TerminateCoroutine(coroutine);
        Frames.Run(5);

        Assert.Equal(new[] { "byName start", "byRef start" }, log);
        Assert.False(CoroutineManager.IsCoroutineLaunched("byName"));
        Assert.False(CoroutineManager.IsCoroutineLaunched(coroutine));
    }

    [Fact]
    public void CoroutineQueue_RunsRoutinesOneAfterAnother()
    {
        var queue = new CoroutineQueue();
        queue.Enqueue(Steps("first", 3));
        queue.Enqueue(Steps("second", 1));

        // "second" starts only after "first" has logged its end.
        Frames.Run(15);

        Assert.Equal(new[] { "first start", "first end", "second start", "second end" }, log);
    }

    [Fact]
    public void SafeInvoke_CallsHandlerOnlyWhenAttached()
    {
        EventHandler<ResultEventArgs> handler = null;
        // With a null delegate neither call throws and nothing is logged.
        handler.SafeInvoke(this, new ResultEventArgs(true));
        Action action = null;
        action.SafeInvoke();

        handler += (s, e) => log.Add("handler " + e.Success);
        handler.SafeInvoke(this, new ResultEventArgs(true));
        action += () => log.Add("action");
        action.SafeInvoke();

        Assert.Equal(new[] { "handler True", "action" }, log);
    }

    [Fact]
    public void ListMove_PutsItemAtIndexAfterRemoval()
    {
        var list = new List<string> { "a", "b", "c" };
        // Move removes the item first and then inserts it at the index in the shortened list.
        // Move(0, 2) takes "a" out, leaving [b, c], and inserts it at 2, giving [b, c, a]; Move(2,
        // 0) restores [a, b, c].
        list.Move(0, 2);
        Assert.Equal(new[] { "b", "c", "a" }, list);
        list.Move(2, 0);
        Assert.Equal(new[] { "a", "b", "c" }, list);
    }
}
