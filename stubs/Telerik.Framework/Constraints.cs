// Stands in for the host's constraint helpers (Telerik.Utilities): a constraint is checked before an action,
// and Enforce stops the action with the constraint's message when it does not hold.
using System;

namespace Telerik.Utilities
{
    public interface IConstraint
    {
        bool Eval();
        string Message { get; }
    }

    public static class Constraints
    {
        public static void Enforce(IConstraint constraint)
        {
            if (!constraint.Eval())
                throw new InvalidOperationException(constraint.Message);
        }
    }
}
