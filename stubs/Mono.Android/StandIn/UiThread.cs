// Device side (StandIn): the phone's one UI thread, a queue of work with its SynchronizationContext;
// it counts queued work and outstanding async-void operations so the device can tell when it is idle.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace StandIn
{
	internal class UiThread : SynchronizationContext
	{
		readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
		readonly Action<Exception> _crash;
		int _pending, _ops;
		internal readonly Thread Thread;

		public UiThread(Action<Exception> crash)
		{
			_crash = crash;
			Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			Thread.Start();
		}

		public bool Busy { get { return Volatile.Read(ref _pending) > 0 || Volatile.Read(ref _ops) > 0; } }

		public void Enqueue(Action a)
		{
			Interlocked.Increment(ref _pending);
			try { _queue.Add(a); } catch (InvalidOperationException) { Interlocked.Decrement(ref _pending); }
		}

		public void Stop() { _queue.CompleteAdding(); }

		void Loop()
		{
			SetSynchronizationContext(this);
			foreach (Action a in _queue.GetConsumingEnumerable()) {
				// An exception from queued work goes to the crash handler and the loop keeps
				// running, where Android's main thread would end the process.
				try { a(); } catch (Exception e) { _crash(e); }
				Interlocked.Decrement(ref _pending);
			}
		}

		public override void Post(SendOrPostCallback d, object state) { Enqueue(() => d(state)); }

		public override void Send(SendOrPostCallback d, object state)
		{
			if (Thread.CurrentThread == Thread) { d(state); return; }
			using (var done = new ManualResetEventSlim()) {
				Enqueue(() => { try { d(state); } finally { done.Set(); } });
				done.Wait();
			}
		}

		public override void OperationStarted() { Interlocked.Increment(ref _ops); }
		public override void OperationCompleted() { Interlocked.Decrement(ref _ops); }
		public override SynchronizationContext CreateCopy() { return this; }
	}
}
