/*
 * Defines a state-machine state identified by an integer id, with a name and a mutable Data
 * payload. The public Entry, Exit, ExecuteOnTransition and Do methods each pass the triggering
 * event to a matching protected virtual hook whose base body is empty, so subclasses supply
 * behaviour by overriding those hooks. Equality and hashing use only the id and the exact runtime
 * type, and CompareTo always throws.
 */
namespace TelsaDex.Model.FSM
{
    using System;

    public class CephFSMStateBase : IComparable
    {
        private int id;
        private string name;
        private object data;

        public CephFSMStateBase(int id, string name)
          : this(id, name, null)
        {
        }

        public CephFSMStateBase(int id, string name, object data)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            this.name = name;
            this.id = id;
            this.data = data;
        }

        /// <summary>
        /// Equals ignores Data, so changing it never alters a state's identity or hash bucket.
        /// </summary>
        public object Data { get { return this.data; } set { this.data = value; } }
        public int Id { get { return this.id; } }
        public string Name { get { return this.name; } }

        public void Entry(CephFSMEventBase transitionEvent)
        {
            this.OnEntry(transitionEvent);
        }

        public void Exit(CephFSMEventBase transitionEvent)
        {
            this.OnExit(transitionEvent);
        }

        public void ExecuteOnTransition(CephFSMEventBase transitionEvent)
        {
            this.OnExecuteOnTransition(transitionEvent);
        }

        public void Do(CephFSMEventBase transitionEvent)
        {
            this.OnDo(transitionEvent);
        }

        public int CompareTo(object obj)
        {
            throw new InvalidOperationException("state machine should not use CompareTo");
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (this == obj)
            {
                return true;
            }
            // Requires an exact type match, so a subclass state with id 2 is not equal to a base
            // state with id 2.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return this.Equals((CephFSMStateBase)obj);
        }

        public override int GetHashCode()
        {
            return this.id;
        }

        protected bool Equals(CephFSMStateBase other)
        {
            return this.id == other.id;
        }

        /// <summary>
        /// Empty by default, so calling Entry on a base instance has no effect.
        /// </summary>
        protected virtual void OnEntry(CephFSMEventBase transitionEvent)
        {
        }

        protected virtual void OnExit(CephFSMEventBase transitionEvent)
        {
        }

        protected virtual void OnExecuteOnTransition(CephFSMEventBase transitionEvent)
        {
        }

        protected virtual void OnDo(CephFSMEventBase transitionEvent)
        {
        }
    }
}
