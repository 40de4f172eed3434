#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using SyroZo.Utilities.MultiThreading;
#endregion

namespace SyroZo.SceneManagement.MultiThreading
{
    /// <summary>
    /// A class that encapsulates the MulitThreading ThreadObject and allows asynchronous execution
    /// of updates to objects of type SyroZo.SceneManagement.IAnimated
    /// </summary>
    internal class ThreadObjectIAnimated:ThreadObject
    {
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="threadIndex">The id of the thread on which methods in this object will operate on.</param>
        public ThreadObjectIAnimated(int threadIndex)
            : base(threadIndex)
        {
        } 
        #endregion

        #region Public Methods

        /// <summary>
        /// Registers the list of objects to be processed by the designated thread.
        /// </summary>
        /// <param name="objects">The item to be registered.</param>
        public void UpdateObjects(IList<IAnimated> objects, int startingIndex, int endIndex, float elapsedTime)
        {
            // When the range falls outside the list, the handle is still signalled, so a caller
            // waiting on it does not block forever.
            if (startingIndex >= objects.Count || endIndex > objects.Count)
            {
                this.RunEndedWaitHandle.Set();
                return;
            }

            // The range is half-open [startingIndex, endIndex). The list is shared between
            // threads, so it must not be changed while a run is in progress.
            this.objects = objects;
            this.startingIndex = startingIndex;
            this.endIndex = endIndex;
            this.elapsedTime = elapsedTime;
            base.Run();
        }

        /// <summary>
        /// Called when a parallel call is made to execute this object's code.
        /// </summary>
        protected override void OnRun()
        {
            for (int i = startingIndex; i < endIndex; i++)
            {
                objects[i].Update(elapsedTime);
            }
        }
        #endregion

        #region Private Data Members
       
        /// <summary>
        /// Holds a reference to a list of objects to call Update on.
        /// </summary>
        private IList<IAnimated> objects;

        /// <summary>
        /// The index of the element in the array from which we will start Updating.
        /// </summary>
        private int startingIndex;

        /// <summary>
        /// The index of the element in the array after which we will not Update.
        /// </summary>
        private int endIndex;

        /// <summary>
        /// The amount of time elapsed since last call to Update.
        /// </summary>
        private float elapsedTime;
        #endregion

    }
}
