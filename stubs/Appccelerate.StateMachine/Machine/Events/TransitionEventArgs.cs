// Stand-in for Appccelerate.StateMachine written for this program: only the members the
// TelsaDex MainController uses are provided.
namespace Appccelerate.StateMachine.Machine.Events
{
    using System;

    /// <summary>Describes an event being handled (begin / declined).</summary>
    public class TransitionEventArgs<TState, TEvent> : EventArgs
    {
        public TransitionEventArgs(TState stateId, TEvent eventId, object eventArgument)
        {
            this.StateId = stateId;
            this.EventId = eventId;
            this.EventArgument = eventArgument;
        }

        /// <summary>The (leaf) state the machine was in when the event was handled.</summary>
        public TState StateId { get; }

        public TEvent EventId { get; }

        public object EventArgument { get; }
    }

    /// <summary>Describes a finished transition.</summary>
    public class TransitionCompletedEventArgs<TState, TEvent> : TransitionEventArgs<TState, TEvent>
    {
        public TransitionCompletedEventArgs(TState stateId, TState newStateId, TEvent eventId, object eventArgument)
            : base(stateId, eventId, eventArgument)
        {
            this.NewStateId = newStateId;
        }

        /// <summary>The leaf state the machine is in after the transition.</summary>
        public TState NewStateId { get; }
    }

    /// <summary>Describes an exception caught while handling an event (or while starting).</summary>
    public class TransitionExceptionEventArgs<TState, TEvent> : TransitionEventArgs<TState, TEvent>
    {
        public TransitionExceptionEventArgs(TState stateId, TEvent eventId, object eventArgument, Exception exception)
            : base(stateId, eventId, eventArgument)
        {
            this.Exception = exception;
        }

        public Exception Exception { get; }
    }
}
