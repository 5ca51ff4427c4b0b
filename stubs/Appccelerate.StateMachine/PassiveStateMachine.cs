// Stand-in for Appccelerate.StateMachine written for this program: only the members the
// TelsaDex MainController uses are provided.
namespace Appccelerate.StateMachine
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using Appccelerate.StateMachine.Machine;
    using Appccelerate.StateMachine.Machine.Events;
    using Appccelerate.StateMachine.Machine.States;
    using Appccelerate.StateMachine.Syntax;

    /// <summary>
    /// A hierarchical state machine that runs events on the thread that fires them. Events fired
    /// while an event is being handled (or before Start) are queued and handled afterwards, in order.
    /// States are looked up by Equals/GetHashCode only; they are never compared or sorted.
    /// </summary>
    public class PassiveStateMachine<TState, TEvent> : IStateMachine<TState, TEvent>
    {
        /// <summary>
        /// States are keyed only by Equals and GetHashCode here, and the class puts no IComparable
        /// constraint on TState or TEvent, unlike Appccelerate's PassiveStateMachine, which
        /// requires both type arguments to be IComparable.
        /// </summary>
        private readonly Dictionary<TState, StateNode<TState, TEvent>> states =
            new Dictionary<TState, StateNode<TState, TEvent>>();

        private readonly Queue<KeyValuePair<TEvent, object>> queue = new Queue<KeyValuePair<TEvent, object>>();

        private StateNode<TState, TEvent> initialState;
        private StateNode<TState, TEvent> currentState;
        private bool started;
        private bool processing;
        private ExceptionDispatchInfo unhandledException;

        public event EventHandler<TransitionExceptionEventArgs<TState, TEvent>> TransitionExceptionThrown;

        public event EventHandler<TransitionEventArgs<TState, TEvent>> TransitionBegin;

        public event EventHandler<TransitionEventArgs<TState, TEvent>> TransitionDeclined;

        public event EventHandler<TransitionCompletedEventArgs<TState, TEvent>> TransitionCompleted;

        public IHierarchySyntax<TState> DefineHierarchyOn(TState superStateId)
        {
            return new HierarchyBuilder<TState, TEvent>(this.GetNode(superStateId), this.GetNode);
        }

        public IEntryActionSyntax<TState, TEvent> In(TState state)
        {
            return new StateBuilder<TState, TEvent>(this.GetNode(state), this.GetNode);
        }

        public void Initialize(TState initialState)
        {
            if (this.initialState != null || this.started)
            {
                throw new InvalidOperationException("The state machine is already initialized.");
            }

            this.initialState = this.GetNode(initialState);
        }

        public void Start()
        {
            if (this.started)
            {
                return;
            }

            if (this.initialState == null)
            {
                throw new InvalidOperationException("Initialize must be called before Start.");
            }

            this.started = true;
            this.processing = true;
            try
            {
                var path = new List<StateNode<TState, TEvent>>();
                for (var node = this.initialState; node != null; node = node.Super)
                {
                    path.Insert(0, node);
                }

                foreach (var node in path)
                {
                    this.RunAll(node.EntryActions, node.Id, default(TEvent), null);
                }

                this.currentState = this.EnterSubStates(this.initialState, this.initialState.Id, default(TEvent), null);
                this.ThrowUnhandled();
            }
            finally
            {
                this.processing = false;
            }

            this.ProcessQueue();
        }

        public void Fire(TEvent eventId)
        {
            this.Fire(eventId, null);
        }

        public void Fire(TEvent eventId, object eventArgument)
        {
            this.queue.Enqueue(new KeyValuePair<TEvent, object>(eventId, eventArgument));
            if (this.started && !this.processing)
            {
                this.ProcessQueue();
            }
        }

        private StateNode<TState, TEvent> GetNode(TState state)
        {
            if (state == null)
            {
                throw new ArgumentNullException(nameof(state));
            }

            if (!this.states.TryGetValue(state, out var node))
            {
                node = new StateNode<TState, TEvent>(state);
                this.states.Add(state, node);
            }

            return node;
        }

        private void ProcessQueue()
        {
            this.processing = true;
            try
            {
                while (this.queue.Count > 0)
                {
                    var item = this.queue.Dequeue();
                    this.Handle(item.Key, item.Value);
                    this.ThrowUnhandled();
                }
            }
            finally
            {
                this.processing = false;
            }
        }

        private void Handle(TEvent eventId, object argument)
        {
            var source = this.currentState;
            Transition<TState, TEvent> chosen = null;
            for (var node = source; node != null && chosen == null; node = node.Super)
            {
                if (!node.Transitions.TryGetValue(eventId, out var candidates))
                {
                    continue;
                }

                foreach (var candidate in candidates)
                {
                    bool passes;
                    try
                    {
                        passes = candidate.Guard == null || candidate.Guard(argument);
                    }
                    catch (Exception exception)
                    {
                        // A throwing guard drops the event; the state does not change.
                        this.Report(exception, source.Id, eventId, argument);
                        return;
                    }

                    if (passes)
                    {
                        chosen = candidate;
                        break;
                    }
                }
            }

            if (chosen == null)
            {
                this.Raise(this.TransitionDeclined, new TransitionEventArgs<TState, TEvent>(source.Id, eventId, argument), source.Id);
                return;
            }

            this.Raise(this.TransitionBegin, new TransitionEventArgs<TState, TEvent>(source.Id, eventId, argument), source.Id);

            if (chosen.Target == null)
            {
                this.RunAll(chosen.Actions, source.Id, eventId, argument);
            }
            else
            {
                this.currentState = this.Execute(chosen, eventId, argument);
            }

            var completed = new TransitionCompletedEventArgs<TState, TEvent>(source.Id, this.currentState.Id, eventId, argument);
            this.Raise(this.TransitionCompleted, completed, source.Id);
        }

        /// <summary>Exits, runs the actions and enters; returns the new leaf state.</summary>
        private StateNode<TState, TEvent> Execute(Transition<TState, TEvent> transition, TEvent eventId, object argument)
        {
            var leaf = this.currentState;
            var target = transition.Target;

            // Least common ancestor of the defining state and the target. If it is the target
            // itself (self-transition or Goto to an ancestor) the target is exited and re-entered.
            var common = transition.Source;
            while (common != null && !common.IsAncestorOrSelfOf(target))
            {
                common = common.Super;
            }

            var stop = common == target ? target.Super : common;

            StateNode<TState, TEvent> exitedChild = null;
            for (var node = leaf; node != stop; node = node.Super)
            {
                if (exitedChild != null)
                {
                    node.LastChild = exitedChild;
                    node.LastLeaf = leaf;
                }

                this.RunAll(node.ExitActions, leaf.Id, eventId, argument);
                exitedChild = node;
            }

            this.RunAll(transition.Actions, leaf.Id, eventId, argument);

            this.EnterPath(stop, target, leaf.Id, eventId, argument);
            return this.EnterSubStates(target, leaf.Id, eventId, argument);
        }

        /// <summary>Runs the entry actions from below 'above' down to 'target'.</summary>
        private void EnterPath(StateNode<TState, TEvent> above, StateNode<TState, TEvent> target, TState reportState, TEvent eventId, object argument)
        {
            var path = new List<StateNode<TState, TEvent>>();
            for (var node = target; node != above; node = node.Super)
            {
                path.Insert(0, node);
            }

            foreach (var node in path)
            {
                this.RunAll(node.EntryActions, reportState, eventId, argument);
            }
        }

        /// <summary>From an entered state, enters initial or history sub-states down to a leaf.</summary>
        private StateNode<TState, TEvent> EnterSubStates(
            StateNode<TState, TEvent> state, TState reportState, TEvent eventId, object argument)
        {
            var node = state;
            while (node.Children.Count > 0)
            {
                StateNode<TState, TEvent> next;
                if (node.HistoryType == HistoryType.Deep && node.LastLeaf != null)
                {
                    next = node.LastLeaf;
                }
                else if (node.HistoryType == HistoryType.Shallow && node.LastChild != null)
                {
                    next = node.LastChild;
                }
                else
                {
                    next = node.InitialChild
                        ?? throw new InvalidOperationException($"Super state {node} has no initial sub-state.");
                }

                this.EnterPath(node, next, reportState, eventId, argument);
                node = next;
            }

            return node;
        }

        private void RunAll(List<Action<object>> actions, TState reportState, TEvent eventId, object argument)
        {
            foreach (var action in actions)
            {
                try
                {
                    action(argument);
                }
                catch (Exception exception)
                {
                    this.Report(exception, reportState, eventId, argument);
                }
            }
        }

        private void Raise<TArgs>(EventHandler<TArgs> handler, TArgs args, TState reportState)
            where TArgs : TransitionEventArgs<TState, TEvent>
        {
            try
            {
                handler?.Invoke(this, args);
            }
            catch (Exception exception)
            {
                this.Report(exception, reportState, args.EventId, args.EventArgument);
            }
        }

        /// <summary>
        /// Raises TransitionExceptionThrown. Without a handler the first exception is kept and
        /// rethrown from Fire/Start once the current event has been handled completely.
        /// </summary>
        private void Report(Exception exception, TState stateId, TEvent eventId, object argument)
        {
            var handler = this.TransitionExceptionThrown;
            if (handler != null)
            {
                handler(this, new TransitionExceptionEventArgs<TState, TEvent>(stateId, eventId, argument, exception));
            }
            else if (this.unhandledException == null)
            {
                this.unhandledException = ExceptionDispatchInfo.Capture(exception);
            }
        }

        private void ThrowUnhandled()
        {
            var pending = this.unhandledException;
            this.unhandledException = null;
            pending?.Throw();
        }
    }
}
