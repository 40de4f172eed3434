// Stand-in for XNA 3.1: Thread.SetProcessorAffinity of the console's .NET runtime, doing nothing here.
namespace System.Threading
{
    public static class ThreadExtensions
    {
        /// <summary>Ignored: the operating system places the thread.</summary>
        public static void SetProcessorAffinity(this Thread thread, params int[] hardwareThreads)
        {
        }
    }
}
