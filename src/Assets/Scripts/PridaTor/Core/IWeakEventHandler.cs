/*
 * Supports weakly held event handlers. A wrapper exposes its Handler, and an unregister callback
 * removes that handler; both are constrained to EventArgs.
 */
using System;

namespace PridaTor.Core
{
    public delegate void UnregisterCallback<E>(EventHandler<E> eventHandler) where E : EventArgs;

    public interface IWeakEventHandler<E> where E : EventArgs
    {
        EventHandler<E> Handler { get; }
    }
}
