using System.ComponentModel;
using QuataVik.FlexibleTreeView.Columns.Base;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Events.Treeviews;

namespace QuataVik.FlexibleTreeView.Columns.Controls
{
	/// <summary>
	/// Provide functionality to display inside a tree column
	/// </summary>
	public abstract class TreeColumnControl
	{
		/// <summary>
		/// Initializes a new instance of the TreeColumnControl class
		/// </summary>
		protected TreeColumnControl()
		{
			// Keep this default in step with the DefaultValue attribute on Align.
			this.mAlignment = eHorizontalAlignment.Right;
		}


		/// <summary>
		/// Gets the outer column
		/// </summary>
		protected TreeColumn Column
		{
			// Column and Treeview need an owner collection. Before SetOwnerCollection, mOwner is
			// null and these throw NullReferenceException.
			get { return this.mOwner.GetOwnerColumn(); }
		}

		/// <summary>
		/// Treeview that holds this object
		/// </summary>
		protected FlexibleTreeView Treeview
		{
			get { return this.mOwner.GetOwnerColumn().GetCollection().GetOwner(); }
		}

		/// <summary>
		/// Gets or sets the alignment 
		/// </summary>
		[DefaultValue(eHorizontalAlignment.Right)]
		public eHorizontalAlignment Align
		{
			get { return this.mAlignment; }
			set
			{
				// The owner is notified only on a real change.
				if (this.mAlignment != value)
				{
					this.mAlignment = value;
					this.OnControlChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the fixed width of this control
		/// </summary>
		public int Width
		{
			get { return this.mWidth; }
			set
			{
				// There is no validation, and the value starts at 0.
				if (value != this.mWidth)
				{
					this.mWidth = value;
					this.OnControlChanged();
				}
			}
		}


		/// <summary>
		/// Setss the owner collection of this object
		/// </summary>
		/// <param name="collection">Owner collection</param>
		internal void SetOwnerCollection(TreeColumnControlCollection collection)
		{
			this.mOwner = collection;
		}

		/// <summary>
		/// Raises the control changed event
		/// </summary>
		protected void OnControlChanged()
		{
			// A control that has not yet been added to a collection changes without notifying
			// anyone.
			if (this.mOwner == null) return;

			this.mOwner.NotifyChanged(this);
		}


		/// <summary>
		/// Draws the column control
		/// </summary>
		/// <param name="context">Draw context</param>
		/// <param name="columnContext">The context of the column we draw control for</param>
		public abstract void Draw(DrawContext context, ColumnContext columnContext);


		/// <summary>
		/// Handles the mouse enter action
		/// </summary>
		/// <param name="e">Event args</param>
		protected internal virtual void MouseEnter(MouseActionArgs e)
		{
		}

		/// <summary>
		/// Handles the mouse leave action
		/// </summary>
		/// <param name="e">Event args</param>
		protected internal virtual void MouseLeave(MouseActionArgs e)
		{
		}

		/// <summary>
		/// Handles the mouse move action
		/// </summary>
		/// <param name="e">Event args</param>
		/// <param name="context">Draw context</param>
		protected internal virtual void MouseMove(MouseActionArgs e, DrawContext context)
		{
		}

		/// <summary>
		/// Handles the mouse down action
		/// </summary>
		/// <param name="e">Event args</param>
		/// <param name="context">Draw context</param>
		protected internal virtual void MouseDown(MouseActionArgs e, DrawContext context)
		{
		}

		/// <summary>
		/// Handles the mouse up action
		/// </summary>
		/// <param name="e">Event args</param>
		protected internal virtual void MouseUp(MouseActionArgs e)
		{
		}


		private TreeColumnControlCollection mOwner;
		private eHorizontalAlignment mAlignment;
		private int mWidth;
	}
}
