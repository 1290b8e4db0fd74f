using System;

namespace QuataVik.FlexibleTreeView
{

	/// <summary>
	/// Set this attribute to a [FlexibleTreeView] Binded method to <br/>
	/// change the default order they are processed as FlexibleTreeView.Nodes callbacks
	/// </summary>
	public sealed class TreeBindOrderAttribute : Attribute
	{

        /// <summary>
        /// Set from the constructor argument. It replaces the default processing order of the bound
        /// method.
        /// </summary>
        public int Order;


        public TreeBindOrderAttribute(int pOrder)
        {
            this.Order = pOrder;
        }

	}
}
