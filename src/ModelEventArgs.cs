/*
 * Event arguments that carry one untyped Data object, set in the constructor.
 */
using System;

namespace SolriLix
{
    public class ModelEventArgs : EventArgs
    {
        public ModelEventArgs(object Data)
        {
            this.Data = Data;
        }

        public object Data;
    }
}
