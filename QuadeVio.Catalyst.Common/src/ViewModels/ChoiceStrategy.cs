/*
 * Base for the classes that build and walk the order in which a preference assessment presents its
 * stimuli. A subclass fills queue in Populate from Input, and callers then call Next repeatedly.
 * Each call moves index on by one and returns the entry at the new position, while Current rereads
 * that entry without moving. HasNext tells whether another Next will succeed, and Reset rewinds
 * index to -1 and rebuilds the queue by calling Populate again. Remaining reports the whole queue
 * length, not the number of entries left after index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// Defines the logic needed to create stimulus pairings
    /// </summary>
    public abstract class ChoiceStrategy
    {
        /// <summary>
        /// Filled only by Populate; the base members index into it, so it must be non-null once the
        /// constructor returns.
        /// </summary>
        protected IData[] queue;

        /// <summary>
        /// Logic of how to create stimulus pairings out of the input
        /// </summary>
        protected abstract void Populate();

        protected IEnumerable<PreferenceItemViewModel> Input { get; set; }

        /// <summary>
        /// Tracks the position of the input queue
        /// </summary>
        protected int index = -1;

        protected ChoiceStrategy(IEnumerable<PreferenceItemViewModel> input)
        {
            Input = input;
            // Populate runs from the base constructor, before any subclass constructor body, so an
            // override can rely only on Input and on field initialisers, not on fields that the
            // subclass constructor assigns.
            Populate();
        }

        /// <summary>
        /// Return item at the next queued position
        /// 
        /// Inheritors should always call this method when overridden
        /// </summary>
        /// <param name="selected">The previously selected item</param>
        /// <returns>The item in the next position within the queue</returns>
        public virtual IData Next(PreferenceItemViewModel selected)
        {
            // Advance before reading, so the first call after construction or Reset moves from -1
            // to 0 and returns the first entry; selected is not used here.
            index++;
            if (index >= queue.Length)
            {
                throw new IndexOutOfRangeException($"Index {index} requested; Max length {queue.Length}");
            }
            return Current;
        }

        /// <summary>
        /// Current item in the queue
        /// </summary>
        public virtual IData Current
        {
            get
            {
                // -1 means Next has not been called since construction or Reset.
                if (index == -1)
                {
                    return null;
                }
                return queue[index];
            }
        }

        /// <summary>
        /// False, if the selected item is the last in the queue, else True
        /// </summary>
        /// <param name="selected"></param>
        /// <returns></returns>
        public virtual bool HasNext(PreferenceItemViewModel selected)
        {
            // Ignores selected; with 3 entries it is true at index -1, 0 and 1, so exactly three
            // Next calls succeed.
            return index < queue.Count() - 1;
        }

        /// <summary>
        /// Number of items in queue
        /// </summary>
        public virtual int Remaining => queue.Count();

        /// <summary>
        /// Current position in queue where index zero = 1
        /// </summary>
        public virtual int CurrentQueuePosition => index + 1;

        /// <summary>
        /// The maximum total length of the Queue
        /// </summary>
        public virtual int QueueLength => queue.Length;

        /// <summary>
        /// Resets the queue logic to the beginning of the queue
        /// </summary>
        public void Reset()
        {
            index = -1;
            // Rebuilding after the rewind lets a strategy that rewrites its queue while prompting
            // start again from its full input.
            Populate();
        }
    }
}
