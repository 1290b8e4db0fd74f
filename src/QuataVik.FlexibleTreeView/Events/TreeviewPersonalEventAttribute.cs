/*
 * Internal attribute whose public IsPersonal flag is true by default and can be reassigned.
 */
using System;

namespace QuataVik.FlexibleTreeView
{
    internal sealed class TreeviewPersonalEventAttribute : Attribute
    {
        public bool IsPersonal = true;

        public TreeviewPersonalEventAttribute()
        {
            this.IsPersonal = true;
        }
    }
}
