/*
 * Overwrites one value object with another in place by passing the call to the left value's
 * Overwrite.
 */
using UnityEngine;
using Core.Utility;

namespace Core.Data.Value.Operator
{
    public class Overwriter
    {
        public Overwriter()
        {
        }

        public void OverWrite(Object left, Object right)
        {
            left.Overwrite(right);
        }
    }
}
