/*
 * Tests TaskService's step chain and the static Messenger, driving them through EngineHost's
 * simulated frames. A task step is a function of (t, dt) that returns true once it is finished.
 * The chain moves to the next step only after that, so the frame counts in the assertions show
 * exactly when each step ran. Each test starts with EngineHost.Reset.
 */
using System.Collections.Generic;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Controllers;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
	[Fact]
	public void TaskChainRunsStepsInOrderAndRepeatsAStepUntilItReturnsTrue()
	{
		EngineHost.Reset();
		var service = new GameObject("Tasks").AddComponent<TaskService>();
		// The service ticks its task from a coroutine, which resumes from the next frame on.
		EngineHost.Frame();
		var log = new List<string>();
		// Counts B's runs, so that B reports finished on its third run.
		int polls = 0;
		// then appends the steps to the chain in order: A, B, C.
		service.Task
			.then("A", (t, dt) => { log.Add("A"); return true; })
			.then("B", (t, dt) => { log.Add("B"); return ++polls == 3; })
			.then("C", (t, dt) => { log.Add("C"); return true; });

		// Only A runs on the first frame, even though it returns true at once, which shows one
		// sequential step per frame.
		EngineHost.Frame();
		Assert.Equal(new[] { "A" }, log);
		// B runs for the first time on the next frame.
		EngineHost.Frame();
		Assert.Equal(new[] { "A", "B" }, log);
		// Two more frames give B's second and third runs, and the third returns true.
		EngineHost.Frames(2);
		Assert.Equal(new[] { "A", "B", "B", "B" }, log);
		// C runs on the following frame. The two frames after it add nothing, because the chain is
		// then empty.
		EngineHost.Frames(3);
		Assert.Equal(new[] { "A", "B", "B", "B", "C" }, log);
	}

	[Fact]
	public void TaskAlsoRunsAlongsideAndCancelDropsAStep()
	{
		EngineHost.Reset();
		var service = new GameObject("Tasks").AddComponent<TaskService>();
		// The service ticks its task from a coroutine, which resumes from the next frame on.
		EngineHost.Frame();
		var log = new List<string>();
		// Wait never returns true, so it blocks every step queued after it.
		service.Task
			.then("Wait", (t, dt) => { log.Add("Wait"); return false; });
		// last returns the step just added, which is kept so it can be cancelled later.
		var wait = service.Task.last();
		// After is queued behind Wait. The also call starts Side alongside the chain, and Side ran
		// on the first frame, before Wait.
		service.Task
			.then("After", (t, dt) => { log.Add("After"); return true; })
			.also("Side", (t, dt) => { log.Add("Side"); return true; });

		EngineHost.Frame();
		Assert.Equal(new[] { "Side", "Wait" }, log);
		// cancel drops Wait without it ever returning true, and After then runs within two frames.
		wait.cancel();
		EngineHost.Frames(2);
		Assert.Equal(new[] { "Side", "Wait", "After" }, log);
	}

	[Fact]
	public void MessengerBroadcastReachesListenersUntilRemovedAndCleanupKeepsPermanentEvents()
	{
		EngineHost.Reset();
		var got = new List<int>();
		System.Action<int> listener = value => got.Add(value);
		// The listener takes an int, so the broadcast passes the value 7 to it.
		Messenger.AddListener<int>("FrameworkTests.Number", listener);
		Messenger.Broadcast("FrameworkTests.Number", 7);
		Assert.Equal(new[] { 7 }, got);
		Assert.Equal(1, Messenger.ListenerCount("FrameworkTests.Number"));

		// Once the listener is removed, the broadcast of 8 reaches nobody and the count falls to
		// 0.
		Messenger.RemoveListener<int>("FrameworkTests.Number", listener);
		Messenger.Broadcast("FrameworkTests.Number", 8);
		Assert.Equal(new[] { 7 }, got);
		Assert.Equal(0, Messenger.ListenerCount("FrameworkTests.Number"));

		int kept = 0, dropped = 0;
		System.Action keptListener = () => kept++;
		Messenger.AddListener("FrameworkTests.Kept", keptListener);
		// This listener is anonymous, so only Cleanup can take it off.
		Messenger.AddListener("FrameworkTests.Dropped", () => dropped++);
		// Cleanup removes the listeners of every event not marked permanent. Kept survives and
		// counts one broadcast, while Dropped counts none.
		Messenger.MarkAsPermanent("FrameworkTests.Kept");
		Messenger.Cleanup();
		Messenger.Broadcast("FrameworkTests.Kept");
		Messenger.Broadcast("FrameworkTests.Dropped");
		Assert.Equal(1, kept);
		Assert.Equal(0, dropped);
		// The permanent listener is removed by hand, because Cleanup leaves it in place.
		Messenger.RemoveListener("FrameworkTests.Kept", keptListener);
	}
}
