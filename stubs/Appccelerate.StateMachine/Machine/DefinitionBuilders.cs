// Stand-in for Appccelerate.StateMachine written for this program: only the members the
// TelsaDex MainController uses are provided.
namespace Appccelerate.StateMachine.Machine
{
    using System;
    using System.Collections.Generic;
    using Appccelerate.StateMachine.Machine.States;
    using Appccelerate.StateMachine.Syntax;

    internal static class ArgumentCast
    {
        /// <summary>Casts an event argument for a generic delegate; null gives default(T).</summary>
        public static T To<T>(object argument) => argument == null ? default(T) : (T)argument;
    }

    /// <summary>Implements DefineHierarchyOn(..).WithHistoryType(..).WithInitialSubState(..).WithSubState(..).</summary>
    internal sealed class HierarchyBuilder<TState, TEvent> :
        IHierarchySyntax<TState>, IInitialSubStateSyntax<TState>, ISubStateSyntax<TState>
    {
        private readonly StateNode<TState, TEvent> superState;
        private readonly Func<TState, StateNode<TState, TEvent>> getNode;

        public HierarchyBuilder(StateNode<TState, TEvent> superState, Func<TState, StateNode<TState, TEvent>> getNode)
        {
            this.superState = superState;
            this.getNode = getNode;
        }

        public IInitialSubStateSyntax<TState> WithHistoryType(HistoryType historyType)
        {
            this.superState.HistoryType = historyType;
            return this;
        }

        public ISubStateSyntax<TState> WithInitialSubState(TState stateId)
        {
            this.superState.InitialChild = this.AddChild(stateId);
            return this;
        }

        public ISubStateSyntax<TState> WithSubState(TState stateId)
        {
            this.AddChild(stateId);
            return this;
        }

        private StateNode<TState, TEvent> AddChild(TState stateId)
        {
            var child = this.getNode(stateId);
            if (child.Super != null && child.Super != this.superState)
            {
                throw new InvalidOperationException($"State {child} already has super state {child.Super}.");
            }

            if (child.IsAncestorOrSelfOf(this.superState))
            {
                throw new InvalidOperationException($"State {child} cannot be a sub-state of its own descendant {this.superState}.");
            }

            if (child.Super == null)
            {
                child.Super = this.superState;
                this.superState.Children.Add(child);
            }

            return child;
        }
    }

    /// <summary>Implements the fluent In(state)... syntax for one state.</summary>
    internal sealed class StateBuilder<TState, TEvent> :
        IEntryActionSyntax<TState, TEvent>, IOnSyntax<TState, TEvent>, IExecuteSyntax<TState, TEvent>,
        IIfSyntax<TState, TEvent>, IGuardedSyntax<TState, TEvent>, IOtherwiseSyntax<TState, TEvent>
    {
        private readonly StateNode<TState, TEvent> state;
        private readonly Func<TState, StateNode<TState, TEvent>> getNode;
        private TEvent currentEvent;
        private Transition<TState, TEvent> currentTransition;

        public StateBuilder(StateNode<TState, TEvent> state, Func<TState, StateNode<TState, TEvent>> getNode)
        {
            this.state = state;
            this.getNode = getNode;
        }

        public IEntryActionSyntax<TState, TEvent> ExecuteOnEntry<T>(Action<T> action)
        {
            CheckNotNull(action);
            this.state.EntryActions.Add(argument => action(ArgumentCast.To<T>(argument)));
            return this;
        }

        public IExitActionSyntax<TState, TEvent> ExecuteOnExit<T>(Action<T> action)
        {
            CheckNotNull(action);
            this.state.ExitActions.Add(argument => action(ArgumentCast.To<T>(argument)));
            return this;
        }

        public IOnSyntax<TState, TEvent> On(TEvent eventId)
        {
            // The transition is created by the following Goto/Execute (unguarded) or If (guarded).
            this.currentEvent = eventId;
            this.currentTransition = null;
            return this;
        }

        public IExecuteSyntax<TState, TEvent> Goto(TState target)
        {
            this.Current().Target = this.getNode(target);
            return this;
        }

        public IExecuteSyntax<TState, TEvent> Execute(Action action)
        {
            CheckNotNull(action);
            this.Current().Actions.Add(argument => action());
            return this;
        }

        public IExecuteSyntax<TState, TEvent> Execute<T>(Action<T> action)
        {
            CheckNotNull(action);
            this.Current().Actions.Add(argument => action(ArgumentCast.To<T>(argument)));
            return this;
        }

        public IIfSyntax<TState, TEvent> If(Func<bool> guard)
        {
            CheckNotNull(guard);
            this.AddTransition(argument => guard());
            return this;
        }

        public IIfSyntax<TState, TEvent> If<T>(Func<T, bool> guard)
        {
            CheckNotNull(guard);
            this.AddTransition(argument => guard(ArgumentCast.To<T>(argument)));
            return this;
        }

        public IOtherwiseSyntax<TState, TEvent> Otherwise()
        {
            this.AddTransition(null);
            return this;
        }

        IGuardedSyntax<TState, TEvent> IIfSyntax<TState, TEvent>.Goto(TState target)
        {
            this.Goto(target);
            return this;
        }

        IGuardedSyntax<TState, TEvent> IIfSyntax<TState, TEvent>.Execute(Action action)
        {
            this.Execute(action);
            return this;
        }

        IGuardedSyntax<TState, TEvent> IIfSyntax<TState, TEvent>.Execute<T>(Action<T> action)
        {
            this.Execute(action);
            return this;
        }

        IGuardedSyntax<TState, TEvent> IGuardedSyntax<TState, TEvent>.Execute(Action action)
        {
            this.Execute(action);
            return this;
        }

        IGuardedSyntax<TState, TEvent> IGuardedSyntax<TState, TEvent>.Execute<T>(Action<T> action)
        {
            this.Execute(action);
            return this;
        }

        private static void CheckNotNull(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
        }

        private Transition<TState, TEvent> Current()
        {
            return this.currentTransition ?? this.AddTransition(null);
        }

        private Transition<TState, TEvent> AddTransition(Func<object, bool> guard)
        {
            if (!this.state.Transitions.TryGetValue(this.currentEvent, out var list))
            {
                list = new List<Transition<TState, TEvent>>();
                this.state.Transitions.Add(this.currentEvent, list);
            }

            this.currentTransition = new Transition<TState, TEvent>(this.state, guard);
            list.Add(this.currentTransition);
            return this.currentTransition;
        }
    }
}
