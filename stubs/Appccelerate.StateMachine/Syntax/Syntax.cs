// Stand-in for Appccelerate.StateMachine written for this program: only the members the
// TelsaDex MainController uses are provided.
namespace Appccelerate.StateMachine.Syntax
{
    using System;

    /// <summary>Returned by DefineHierarchyOn.</summary>
    public interface IHierarchySyntax<TState>
    {
        IInitialSubStateSyntax<TState> WithHistoryType(HistoryType historyType);
    }

    public interface IInitialSubStateSyntax<TState>
    {
        ISubStateSyntax<TState> WithInitialSubState(TState stateId);
    }

    public interface ISubStateSyntax<TState>
    {
        ISubStateSyntax<TState> WithSubState(TState stateId);
    }

    /// <summary>Starts the transitions of one event.</summary>
    public interface IEventSyntax<TState, TEvent>
    {
        IOnSyntax<TState, TEvent> On(TEvent eventId);
    }

    /// <summary>Returned by In(state).</summary>
    public interface IEntryActionSyntax<TState, TEvent> : IExitActionSyntax<TState, TEvent>
    {
        IEntryActionSyntax<TState, TEvent> ExecuteOnEntry<T>(Action<T> action);
    }

    public interface IExitActionSyntax<TState, TEvent> : IEventSyntax<TState, TEvent>
    {
        IExitActionSyntax<TState, TEvent> ExecuteOnExit<T>(Action<T> action);
    }

    /// <summary>After On(event): an unguarded transition, or the first guard.</summary>
    public interface IOnSyntax<TState, TEvent>
    {
        IExecuteSyntax<TState, TEvent> Goto(TState target);

        IExecuteSyntax<TState, TEvent> Execute(Action action);

        IExecuteSyntax<TState, TEvent> Execute<T>(Action<T> action);

        IIfSyntax<TState, TEvent> If(Func<bool> guard);

        IIfSyntax<TState, TEvent> If<T>(Func<T, bool> guard);
    }

    /// <summary>After an unguarded Goto/Execute or after Otherwise: more actions, or the next event.</summary>
    public interface IExecuteSyntax<TState, TEvent> : IEventSyntax<TState, TEvent>
    {
        IExecuteSyntax<TState, TEvent> Execute(Action action);

        IExecuteSyntax<TState, TEvent> Execute<T>(Action<T> action);
    }

    /// <summary>After If(..): the guarded transition's target and actions.</summary>
    public interface IIfSyntax<TState, TEvent>
    {
        IGuardedSyntax<TState, TEvent> Goto(TState target);

        IGuardedSyntax<TState, TEvent> Execute(Action action);

        IGuardedSyntax<TState, TEvent> Execute<T>(Action<T> action);
    }

    /// <summary>After a guarded Goto/Execute: more actions, another guard, Otherwise, or the next event.</summary>
    public interface IGuardedSyntax<TState, TEvent> : IEventSyntax<TState, TEvent>
    {
        IGuardedSyntax<TState, TEvent> Execute(Action action);

        IGuardedSyntax<TState, TEvent> Execute<T>(Action<T> action);

        IIfSyntax<TState, TEvent> If(Func<bool> guard);

        IIfSyntax<TState, TEvent> If<T>(Func<T, bool> guard);

        IOtherwiseSyntax<TState, TEvent> Otherwise();
    }

    /// <summary>After Otherwise(): the fallback transition's target and actions.</summary>
    public interface IOtherwiseSyntax<TState, TEvent>
    {
        IExecuteSyntax<TState, TEvent> Goto(TState target);

        IExecuteSyntax<TState, TEvent> Execute(Action action);

        IExecuteSyntax<TState, TEvent> Execute<T>(Action<T> action);
    }
}
