using System.Threading;

namespace SyroZo.Utilities.MultiThreading
{
	/// <summary>
	/// Owns one background worker thread that runs OnRun each time Run is called, and signals
	/// RunEndedWaitHandle when that run has finished.
	/// </summary>
	public abstract class ThreadObject
	{
		private readonly AutoResetEvent runStartedWaitHandle = new AutoResetEvent(false);
		private readonly AutoResetEvent runEndedWaitHandle = new AutoResetEvent(false);

		/// <summary>
		/// Starts the worker thread, which waits for the first Run.
		/// </summary>
		/// <param name="threadIndex">The index of the worker, used in the thread's name.</param>
		protected ThreadObject(int threadIndex)
		{
			Thread thread = new Thread(WorkLoop);
			thread.Name = "ThreadObject " + threadIndex;
			// A background thread does not keep the program alive after the game exits.
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Set once after each run; it resets itself when a waiting thread is released, so every
		/// Run must be matched by one wait.
		/// </summary>
		public EventWaitHandle RunEndedWaitHandle
		{
			get { return runEndedWaitHandle; }
		}

		/// <summary>
		/// Lets the worker thread run OnRun once and returns at once.
		/// </summary>
		public void Run()
		{
			runStartedWaitHandle.Set();
		}

		/// <summary>
		/// The work done on the worker thread for each Run.
		/// </summary>
		protected abstract void OnRun();

		private void WorkLoop()
		{
			while (true)
			{
				runStartedWaitHandle.WaitOne();
				OnRun();
				runEndedWaitHandle.Set();
			}
		}
	}
}
