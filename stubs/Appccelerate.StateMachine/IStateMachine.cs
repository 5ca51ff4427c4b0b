// Stand-in for Appccelerate.StateMachine written for this program: only the members the
// TelsaDex MainController uses are provided.
namespace Appccelerate.StateMachine
{
    using System;
    using Appccelerate.StateMachine.Machine.Events;
    using Appccelerate.StateMachine.Syntax;

    /// <summary>A hierarchical state machine with states of type TState and events of type TEvent.</summary>
    public interface IStateMachine<TState, TEvent>
    {
        /// <summary>Raised when an entry, exit, action, guard or event handler throws.</summary>
        event EventHandler<TransitionExceptionEventArgs<TState, TEvent>> TransitionExceptionThrown;

        /// <summary>Raised before a transition's exit actions, actions and entry actions run.</summary>
        event EventHandler<TransitionEventArgs<TState, TEvent>> TransitionBegin;

        /// <summary>Raised when no transition of the fired event passes in the current state or its super states.</summary>
        event EventHandler<TransitionEventArgs<TState, TEvent>> TransitionDeclined;

        /// <summary>Raised after a transition (also an internal one) has been executed.</summary>
        event EventHandler<TransitionCompletedEventArgs<TState, TEvent>> TransitionCompleted;

        /// <summary>Declares the sub-states of a super state.</summary>
        IHierarchySyntax<TState> DefineHierarchyOn(TState superStateId);

        /// <summary>Starts the definition of entry/exit actions and transitions of a state.</summary>
        IEntryActionSyntax<TState, TEvent> In(TState state);

        /// <summary>Sets the state entered by Start (a leaf or a super state).</summary>
        void Initialize(TState initialState);

        /// <summary>Enters the initial state and processes the events queued so far.</summary>
        void Start();

        /// <summary>Queues an event without argument and processes the queue if the machine is idle.</summary>
        void Fire(TEvent eventId);

        /// <summary>Queues an event and processes the queue if the machine is idle.</summary>
        void Fire(TEvent eventId, object eventArgument);
    }
}
