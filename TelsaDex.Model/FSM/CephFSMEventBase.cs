/*
 * Defines a state-machine event identified by an integer id, with a name, an optional argument
 * array and an optional action in AttachAction. The overloads wrap a single argument into a
 * one-element array or take an action. Equality and hashing use only the id and the exact runtime
 * type, and ordering is refused.
 */
namespace TelsaDex.Model.FSM
{
    using System;

    public class CephFSMEventBase : IComparable
    {
        private int id;
        private string name;
        private object[] arguments;

        /// <summary>
        /// Resolves to the object[]-plus-Action overload, because object[] is more specific than
        /// object for a null literal, so Arguments and AttachAction both start null.
        /// </summary>
        public CephFSMEventBase(int id, string name)
            : this(id, name, null, null)
        {
        }

        public CephFSMEventBase(int id, string name, object[] arguments)
        {
            // An empty string is also rejected here, with ArgumentNullException.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            this.name = name;
            this.id = id;
            this.arguments = arguments;
        }

        public CephFSMEventBase(int id, string name, object argument)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.name = name;
            this.id = id;
            // A null argument leaves Arguments null rather than an array holding null.
            if (argument != null)
            {
                this.arguments = new object[] { argument };
            }
        }

        public CephFSMEventBase(int id, string name, Action afterDo)
        {
            this.id = id;
            this.name = name;
            this.AttachAction = afterDo;
        }

        public CephFSMEventBase(int id, string name, object argument, Action afterDo)
        {
            this.id = id;
            this.name = name;
            this.AttachAction = afterDo;
            if (argument != null)
            {
                this.arguments = new object[] { argument };
            }
        }

        public CephFSMEventBase(int id, string name, object[] arguments, Action afterDo)
        {
            this.id = id;
            this.name = name;
            this.AttachAction = afterDo;
            this.arguments = arguments;
        }

        public object[] Arguments
        {
            get { return this.arguments; }
            set { this.arguments = value; }
        }

        public int Id
        {
            get { return this.id; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public Action AttachAction { get; set; }

        /// <summary>
        /// Any sort or ordered collection that compares events throws InvalidOperationException, so
        /// lookups must rely on Equals and GetHashCode.
        /// </summary>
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

            // A derived event with id 3 never equals a base event with id 3, yet same-type events
            // with id 3 and different names are equal.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((CephFSMEventBase)obj);
        }

        public override int GetHashCode()
        {
            return this.id;
        }

        protected bool Equals(CephFSMEventBase other)
        {
            return this.id == other.id;
        }
    }
}
