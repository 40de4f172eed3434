/*
 * Splits a list of animated objects into contiguous index ranges and hands one range to each
 * worker object created in the constructor. It then waits on every worker's end handle before
 * returning. The number of workers is the inherited threadCount, read once at construction, so a
 * later change to it does not add or remove workers.
 */
namespace SyroZo.SceneManagement.MultiThreading
{
    using System.Collections.Generic;
    using SyroZo.Utilities.MultiThreading;
    using System.Threading;


    internal class MultiThreadedIAnimatedUpdator : WorkScheduler
    {
        List<ThreadObjectIAnimated> threads = new List<ThreadObjectIAnimated>();
        List<WaitHandle> handles = new List<WaitHandle>();


        public MultiThreadedIAnimatedUpdator()
        {
            for (int i = 0; i < this.threadCount; i++) {
                ThreadObjectIAnimated threadObject = new ThreadObjectIAnimated(i);
                this.threads.Add(threadObject);
            }
        }


        public void Update(IList<IAnimated> animatedObjects, float elapsedTime)
        {
            // Integer division, so the last worker takes the remainder. With 10 objects and 4
            // workers, range is 2, giving 0–2, 2–4 and 4–6, and the last worker takes 6–10. With 0
            // objects, every range is empty.
            int range = animatedObjects.Count / this.threads.Count;

            int start = 0;
            for (int i = 0; i < this.threads.Count; i++) {
                if (i < this.threads.Count - 1) {
                    this.threads[i].UpdateObjects(animatedObjects, start, start + range, elapsedTime);
                }
                else {
                    this.threads[i].UpdateObjects(animatedObjects, start, animatedObjects.Count, elapsedTime);
                }

                start += range;
            }

            // Waits on each worker's RunEndedWaitHandle in turn, so the caller is blocked until
            // every worker has signalled.
            this.WaitForAllThreads();
        }


        void WaitForAllThreads()
        {
            foreach (ThreadObjectIAnimated threadObject in this.threads) {
                threadObject.RunEndedWaitHandle.WaitOne();
            }
        }
    }
}
