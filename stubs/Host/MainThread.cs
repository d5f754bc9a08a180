// Stand-in for the phone's main (UI) thread: one thread runs everything posted to it, in order.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Host
{
	public class MainThread : SynchronizationContext
	{
		readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
		readonly Thread thread;
		volatile bool stopped;

		/// <summary>Exceptions nothing caught on the main thread: on a phone each would crash the app.</summary>
		public readonly List<Exception> Crashes = new List<Exception>();

		/// <summary>Runs after each piece of work, as a platform checks what it shows.</summary>
		public event Action AfterWork;

		public MainThread()
		{
			thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			thread.Start();
		}

		public bool IsCurrent => Thread.CurrentThread == thread;

		void Loop()
		{
			SetSynchronizationContext(this);
			foreach (var work in queue.GetConsumingEnumerable())
			{
				if (stopped)
					return;
				Run(work);
			}
		}

		void Run((SendOrPostCallback Callback, object State) work)
		{
			try
			{
				work.Callback(work.State);
				AfterWork?.Invoke();
			}
			catch (Exception e)
			{
				lock (Crashes) Crashes.Add(e);
				Console.Error.WriteLine($"Unhandled on the main thread: {e}");
			}
		}

		/// <summary>Runs the next waiting work, if any comes within the time: a nested loop, while the main thread itself waits.</summary>
		public void RunPending(int milliseconds)
		{
			if (!stopped && queue.TryTake(out var work, milliseconds))
				Run(work);
		}

		public override void Post(SendOrPostCallback d, object state)
		{
			if (!stopped)
				queue.Add((d, state));
		}

		/// <summary>The app's process ends: nothing more runs on this thread.</summary>
		public void Stop()
		{
			stopped = true;
			queue.Add((_ => { }, null));
			// The work it is running ends before whoever stops it goes on.
			if (!IsCurrent)
				thread.Join();
		}

		public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

		public void Post(Action action) => Post(_ => action(), null);

		/// <summary>Runs the function on the main thread and waits for its result.</summary>
		public T Invoke<T>(Func<T> function)
		{
			if (IsCurrent)
				return function();
			var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
			Post(() =>
			{
				try { done.SetResult(function()); }
				catch (Exception e) { done.SetException(e); }
			});
			return done.Task.GetAwaiter().GetResult();
		}

		public void Invoke(Action action) => Invoke(() => { action(); return 0; });

		public override SynchronizationContext CreateCopy() => this;
	}
}
