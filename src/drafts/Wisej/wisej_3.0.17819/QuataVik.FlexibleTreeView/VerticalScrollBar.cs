/*
 * Adapts the WinForms vertical scroll bar to the IScrollBarControl interface so it can be used
 * through that interface. The explicit interface members forward straight to the inherited
 * properties and event, adding no state of their own.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView
{
	[ToolboxItem(false)]
	public class VerticalScrollBar : VScrollBar, IScrollBarControl
	{
		/// <summary>
		/// Counts as scrolling exactly while the control holds mouse capture.
		/// </summary>
		public bool IsScrolling
		{
			get { return this.Capture; }
		}
		public Control Control
		{
			get { return this; }
		}
		bool IScrollBarControl.Visible { get { return this.Visible; } set { this.Visible = value; } }
		bool IScrollBarControl.Capture { get { return this.Capture; } set { this.Capture = value; } }
		int IScrollBarControl.Width { get { return this.Width; } set { this.Width = value; } }
		int IScrollBarControl.Height { get { return this.Height; } set { this.Height = value; } }
		int IScrollBarControl.Top { get { return this.Top; } set { this.Top = value; } }
		int IScrollBarControl.Left { get { return this.Left; } set { this.Left = value; } }
		int IScrollBarControl.Value { get { return this.Value; } set { this.Value = value; } }
		int IScrollBarControl.Minimum { get { return this.Minimum; } set { this.Minimum = value; } }
		int IScrollBarControl.Maximum { get { return this.Maximum; } set { this.Maximum = value; } }
		int IScrollBarControl.SmallChange { get { return this.SmallChange; } set { this.SmallChange = value; } }
		int IScrollBarControl.LargeChange { get { return this.LargeChange; } set { this.LargeChange = value; } }

		/// <summary>
		/// Handlers added through the interface are attached to the base ValueChanged event, so
		/// they fire alongside any handlers attached directly.
		/// </summary>
		event EventHandler IScrollBarControl.ValueChanged
		{
			add { this.ValueChanged += value; }
			remove { this.ValueChanged -= value; }
		}
	}
}
