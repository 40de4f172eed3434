/*
 * Keeps a sliding window of float samples whose summed elapsed times stay within HistoryDuration,
 * and reports the window's minimum and maximum. AddSnapshot appends a sample and adds its time to
 * a running total, then Update drops samples from the front until the total fits and rescans what
 * is left for min and max. Enumeration walks the list backwards, so the newest sample comes first.
 */
using System.Collections.Generic;

namespace SyroZo.SceneManagement.DebugDrawers
{
    /// <remarks>
    /// Keeps a track of a value.
    /// </remarks>
    class ValueSnapshotCollection
    {
        #region Fields

        /// <summary>
        /// Oldest first; index 0 is always the next sample to be dropped.
        /// </summary>
        List<ValueSnapshot> snapshots = new List<ValueSnapshot>();
        float historyDuration = 2.0f;
        float currentDuration = 0;

        float minValue;
        float maxValue;

        #endregion

        #region Public methods

        public IEnumerator<ValueSnapshot> GetEnumerator()
        {
            for( int i = snapshots.Count - 1 ; i >= 0 ; i-- )
                yield return snapshots[i];
        }

        #endregion

        #region Public Methods

        public void AddSnapshot(float value, float elapsedTime)
        {
            snapshots.Add(new ValueSnapshot(value, elapsedTime));
            // Example with the default 2.0 window and 0.5 per sample: the fifth add brings the
            // total to 2.5. Update removes one sample and the total falls back to 2.0, which is
            // not greater than the window, so four samples stay.
            currentDuration += elapsedTime;

            if (value > maxValue) maxValue = value;
            if (value < minValue) minValue = value;

            Update();
        }

        public void Clear()
        {
            snapshots.Clear();
            currentDuration = 0;
        }

        #endregion

        #region Properties

        public float HistoryDuration
        {
            get { return historyDuration; }
            set { historyDuration = value; }
        }

        public float MinValue
        {
            get { return minValue; }
        }

        public float MaxValue
        {
            get { return maxValue; }
        }

        #endregion

        #region Private methods

        private void Update()
        {
            // A single sample whose elapsed time alone exceeds the window is removed at once,
            // leaving the list empty.
            while (currentDuration > historyDuration)
            {
                currentDuration -= snapshots[0].ElapsedTime;
                snapshots.RemoveAt(0);
            }

            UpdateMinMaxValue();
        }

        private void UpdateMinMaxValue()
        {
            // Starts from the opposite extremes so any sample replaces them; with an empty list
            // MaxValue stays float.MinValue and MinValue stays float.MaxValue.
            maxValue = float.MinValue;
            minValue = float.MaxValue;
            foreach (ValueSnapshot currentValue in snapshots)
            {
                if (currentValue.Value > maxValue) maxValue = currentValue.Value;
                if (currentValue.Value < minValue) minValue = currentValue.Value;
            }

        }

        #endregion

        #region Inner types

        public class ValueSnapshot
        {
            public float Value;
            public float ElapsedTime;

            public ValueSnapshot(float value, float elapsedTime)
            {
                this.Value = value;
                this.ElapsedTime = elapsedTime;
            }
        }

        #endregion
    }
}
