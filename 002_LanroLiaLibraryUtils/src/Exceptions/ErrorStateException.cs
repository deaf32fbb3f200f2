/*
 * Exception that carries a state value of any type alongside the usual message and inner
 * exception; every constructor sets the state.
 */
using System;

namespace LanroLia.Library.Utils.Exceptions;

/// <summary>
/// Base Error State Exceptiom
/// </summary>
public class ErrorStateException<TState> : Exception
{
    /// <summary>
    /// Set only in the constructors, so it cannot change after the exception is created.
    /// </summary>
    public TState State { get; }

    public ErrorStateException(TState state)
    {
        State = state;
    }

    public ErrorStateException(TState state, string msg) : base(msg)
    {
        State = state;
    }

    public ErrorStateException(TState state, string msg, Exception inner) : base(msg, inner)
    {
        State = state;
    }
}
