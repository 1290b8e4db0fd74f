/*
 * Draws a progress bar for each node and sorts nodes by how full that bar is. The value, an
 * optional minimum and maximum, and optional fill and outline colors are all read from node
 * fields. The value field name is kept in the base DataFieldName. The minimum and maximum default
 * to 0 and 100 when their field names are empty. Draw loads these values into one shared argument
 * object and passes it to the theme's progress-bar renderer, and MeasureSize always returns the
 * configured Size.
 */
using System.Drawing;
using System.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Data;
using System.Xml.Serialization;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Themes.ControlRenderers.Base;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Components;

namespace QuataVik.FlexibleTreeView.NodeControls
{
	public class NodeProgressBar : BindableControl
	{
		/// <summary>
		/// One instance serves every Draw call. Each call overwrites its range, value, colors and
		/// context before rendering, so its contents belong only to the node being drawn.
		/// </summary>
		private readonly BarRendererArgs diagram = new BarRendererArgs();

		public NodeProgressBar()
		{
			Size = this.DefaultSize;

			// "Value" is the same string that ShouldSerializeValueDataFieldName treats as the
			// default, so this default is not written out by the designer.
			this.ValueDataFieldName = "Value";
		}

		protected internal override bool StaticContent
		{
			get
			{
				return true;
			}
		}

		private Size progressBarSize;

		[Category("Appearance"), Description("Gets or sets the progress bar size.")]
		public Size Size
		{
			get
			{
				return this.progressBarSize;
			}
			set
			{
				this.progressBarSize = value;
			}
		}

		/// <summary>
		/// Under the designer's ShouldSerialize convention, Size is persisted only when it differs
		/// from 50 x 16.
		/// </summary>
		private bool ShouldSerializeSize()
		{
			return this.Size != this.DefaultSize;
		}

		/// <summary>
		/// Field initializers run before the constructor body, so this is already 50 x 16 when the
		/// constructor copies it into Size.
		/// </summary>
		private readonly Size DefaultSize = new Size(50, 16);

		/// <summary>
		/// The error flag on Obsolete turns any compiled use of DataFieldName through this type
		/// into an error. ValueDataFieldName reads and writes the same base storage.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Obsolete("Use ValueDataFieldName, MinValueDataFieldName or MaxValueDataFieldName instead", true)]
		public new string DataFieldName
		{
			get
			{
				return base.DataFieldName;
			}
			set
			{
				base.DataFieldName = value;
			}
		}

		[Category("Data"), Description("Gets or sets the node class property or field name where to get the progress bar value.")]
		public string ValueDataFieldName
		{
			get
			{
				return base.DataFieldName;
			}
			set
			{
				base.DataFieldName = value;
			}
		}

		private bool ShouldSerializeValueDataFieldName()
		{
			return this.ValueDataFieldName != "Value"; //@NoTranslate
		}

		private string minValueDataFieldName;

		[Category("Data"), Description("Gets or sets the node class property or field name where to get the progress bar minimum value."), DefaultValue(null)]
		public string MinValueDataFieldName
		{
			get
			{
				return this.minValueDataFieldName;
			}
			set
			{
				this.minValueDataFieldName = value;
			}
		}

		private string maxValueDataFieldName;

		[Category("Data"), Description("Gets or sets the node class property or field name where to get the progress bar maximum value."), DefaultValue(null)]
		public string MaxValueDataFieldName
		{
			get
			{
				return this.maxValueDataFieldName;
			}
			set
			{
				this.maxValueDataFieldName = value;
			}

		}

		private string barStartColorFieldName;

		public string BarStartColorFieldName
		{
			get
			{
				return this.barStartColorFieldName;
			}
			set
			{
				this.barStartColorFieldName = value;
			}
		}

		private string barEndColorFieldName;

		public string BarEndColorFieldName
		{
			get
			{
				return this.barEndColorFieldName;
			}
			set
			{
				this.barEndColorFieldName = value;
			}
		}

		/// <summary>
		/// The bar's size does not depend on the node's content or on the drawing context.
		/// </summary>
		protected override Size MeasureSize(Node node, DrawContext context)
		{
			return this.Size;
		}

		protected internal override void Draw(Node node, DrawContext context)
		{
			int minValue = this.GetMinValue(node);
			int maxValue = this.GetMaxValue(node);

			diagram.SetRange(minValue, maxValue);
			diagram.SetValue(this.GetCurrentValue(node));
			// The start-color field supplies the fill and the end-color field supplies the
			// outline. An empty field name gives null for that color.
			diagram.SetFillColor(this.GetBarColor(node, this.BarStartColorFieldName));
			diagram.SetOutlineColor(this.GetBarColor(node, this.BarEndColorFieldName));

			diagram.Context = context;
			context.Treeview.ThemeManager.RenderControl(eControlRender.ProgressBar, this.diagram);
		}

		/// <summary>
		/// Returns null without reading the node when no field name is set. Otherwise it reads the
		/// named field as a Color.
		/// </summary>
		private Color? GetBarColor(Node node, string fieldName)
		{
			if (string.IsNullOrEmpty(fieldName))
			{
				return null;
			}
			return this.GetValue<Color>(node, fieldName);
		}

		private int GetCurrentValue(Node node)
		{
			return this.GetValue<int>(node);
		}

		private int GetMinValue(Node node)
		{
			if (!string.IsNullOrEmpty(this.MinValueDataFieldName))
			{
				return this.GetValue<int>(node, this.MinValueDataFieldName);
			}
			return 0;
		}

		private int GetMaxValue(Node node)
		{
			if (!string.IsNullOrEmpty(this.MaxValueDataFieldName))
			{
				return this.GetValue<int>(node, this.MaxValueDataFieldName);
			}
			return 100;
		}

		/// <summary>
		/// Each node's value becomes a fraction of its own range, (value - min) / (max - min). The
		/// integer difference is divided by a float, so the division is not truncated. A zero span
		/// gives 0. For example, 30 in 0..100 gives 0.3 and 5 in 0..10 gives 0.5, so node1 is
		/// smaller and the result is Higher.
		/// </summary>
		public override eCompareResult CompareNodes(Node node1, Node node2)
		{
			if (ReferenceEquals(node1, node2))
			{
				return eCompareResult.Equal;
			}
			float result = this.GetMaxValue(node1) - this.GetMinValue(node1);
			float values1 = (result != 0F) ? ((this.GetCurrentValue(node1) - this.GetMinValue(node1)) / result) : 0F;

			result = this.GetMaxValue(node2) - this.GetMinValue(node2);
			float values2 = (result != 0F) ? ((this.GetCurrentValue(node2) - this.GetMinValue(node2)) / result) : 0F;

			if (values1 == values2)
			{
				return eCompareResult.Equal;
			}
			else if (values1 < values2)
			{
				return eCompareResult.Higher;
			}
			else // valueNode1 > valueNode2
			{
				return eCompareResult.Lower;
			}

		}
	}

}
