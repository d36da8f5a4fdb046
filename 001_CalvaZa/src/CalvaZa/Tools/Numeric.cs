/*
 * Extension methods on double that compare within GlobalConstants.epsilon (1e-7) instead of
 * exactly, and any NaN operand makes every method return false. For example,
 * 1.0.IsEquals(1.00000005) is true but 1.0.IsLess(1.00000005) is false, because IsLess needs a gap
 * larger than epsilon.
 */
using System;

namespace CalvaZa.Tools
{
    public static class Numeric
    {
        public static bool IsZero(this double value)
        {
            return Math.Abs(value) <= GlobalConstants.epsilon;
        }
        public static bool IsNotZero(this double value)
        {
            return Math.Abs(value) > GlobalConstants.epsilon;
        }
        public static bool IsEquals(this double parent, double value)
        {
            // The exact == test keeps equal infinities equal, since their difference is NaN and
            // would fail IsZero.
            return parent == value || (Math.Abs(parent - value)).IsZero();
        }

        public static bool IsLess(this double parent, double value)
        {
            if (double.IsNaN(parent) || double.IsNaN(value))
                return false;

            return (parent + GlobalConstants.epsilon) < value;
        }
        public static bool IsGreater(this double parent, double value)
        {
            if (double.IsNaN(parent) || double.IsNaN(value))
                return false;

            return (parent - GlobalConstants.epsilon) > value;
        }
        public static bool IsLessOrEquals(this double parent, double value)
        {
            return parent.IsLess(value) || parent.IsEquals(value);
        }
        public static bool IsGreaterOrEquals(this double parent, double value)
        {
            return parent.IsGreater(value) || parent.IsEquals(value);
        }
    }
}
