using System;

namespace SyroZo.Utilities.MultiThreading
{
	/// <summary>
	/// Base of classes that split work over worker threads, one per processor.
	/// </summary>
	public abstract class WorkScheduler
	{
		/// <summary>
		/// The number of worker threads to use: the processor count of the machine.
		/// </summary>
		protected int threadCount;

		protected WorkScheduler()
		{
			threadCount = Environment.ProcessorCount;
		}
	}
}
