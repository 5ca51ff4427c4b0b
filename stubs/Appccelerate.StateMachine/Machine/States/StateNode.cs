// Stand-in for Appccelerate.StateMachine written for this program: only the members the
// TelsaDex MainController uses are provided.
namespace Appccelerate.StateMachine.Machine.States
{
    using System;
    using System.Collections.Generic;

    /// <summary>One state of the machine: its place in the hierarchy, its actions and its transitions.</summary>
    internal sealed class StateNode<TState, TEvent>
    {
        public StateNode(TState id)
        {
            this.Id = id;
        }

        /// <summary>The state object as first registered; reported in the event args.</summary>
        public TState Id { get; }

        public StateNode<TState, TEvent> Super { get; set; }

        public List<StateNode<TState, TEvent>> Children { get; } = new List<StateNode<TState, TEvent>>();

        public StateNode<TState, TEvent> InitialChild { get; set; }

        public HistoryType HistoryType { get; set; } = HistoryType.None;

        /// <summary>Direct child active when this state was last exited (shallow history).</summary>
        public StateNode<TState, TEvent> LastChild { get; set; }

        /// <summary>Leaf active when this state was last exited (deep history).</summary>
        public StateNode<TState, TEvent> LastLeaf { get; set; }

        public List<Action<object>> EntryActions { get; } = new List<Action<object>>();

        public List<Action<object>> ExitActions { get; } = new List<Action<object>>();

        /// <summary>Transitions per event, each list in declaration order.</summary>
        public Dictionary<TEvent, List<Transition<TState, TEvent>>> Transitions { get; } =
            new Dictionary<TEvent, List<Transition<TState, TEvent>>>();

        public bool IsAncestorOrSelfOf(StateNode<TState, TEvent> other)
        {
            for (var node = other; node != null; node = node.Super)
            {
                if (node == this)
                {
                    return true;
                }
            }

            return false;
        }

        public override string ToString() => Convert.ToString(this.Id);
    }

    /// <summary>A transition of one event out of one state. Target null means internal transition.</summary>
    internal sealed class Transition<TState, TEvent>
    {
        public Transition(StateNode<TState, TEvent> source, Func<object, bool> guard)
        {
            this.Source = source;
            this.Guard = guard;
        }

        public StateNode<TState, TEvent> Source { get; }

        /// <summary>Null means the transition always passes (no guard, or Otherwise).</summary>
        public Func<object, bool> Guard { get; }

        public StateNode<TState, TEvent> Target { get; set; }

        public List<Action<object>> Actions { get; } = new List<Action<object>>();
    }
}
