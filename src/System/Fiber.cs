using System.Collections.Generic;

namespace System
{
    /// <summary>
    /// Runs a sequence of steps one at a time, one step per Run call.
    /// </summary>
    public class Fiber<T>
    {
        private readonly IEnumerator<T> steps;

        public Fiber(IEnumerable<T> steps)
        {
            this.steps = steps.GetEnumerator();
        }

        /// <summary>
        /// Runs the next step; false once the steps are done.
        /// </summary>
        public bool Run()
        {
            return steps.MoveNext();
        }
    }
}
