/*
 * Marks as matching only those methods that an interface declares.
 */
using Microsoft.Practices.Unity.InterceptionExtension;
using System.Reflection;

namespace TelsaDex.AOP.Interception
{
    internal class InterfaceMatchingRule : IMatchingRule
    {
        public bool Matches(MethodBase member)
        {
            return member.DeclaringType.IsInterface;
        }
    }
}
