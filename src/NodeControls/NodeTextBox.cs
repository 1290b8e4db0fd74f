/*
 * Shows a node's text, or a fixed StaticValue instead, with optional HTML markup and wrapping, and
 * edits it through the tree's shared text-box editor. Editing runs in this order: CreateEditor
 * takes the editor from the repository, InitializeEditor copies MaxLength and the text and
 * subscribes to TextChanged, OnEditorShown selects everything, and each keystroke resizes the
 * editor through UpdateEditor. OnEditorHidden then unsubscribes. Turning HTML support on also
 * turns editing off.
 */
using QuataVik.FlexibleTreeView.Text;
using QuataVik.FlexibleTreeView.Drawing;
using System.Drawing;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Text.Html;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Components.Editors;
using System.ComponentModel;
using System;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.NodeControls
{
	/// <summary>
	/// Represents the node content in text format.
	/// </summary>
	public class NodeTextBox : TextControl
	{
		protected override object EditorNewValue
		{
			get
			{
				return this.GetEditor().Text;
			}
			set
			{
				// The assigned value must be non-null because its ToString is called.
				this.GetEditor().Text = value.ToString();
			}
		}

		private string GetEditorText()
		{
			return this.GetEditor().Text;
		}

		/// <summary>
		/// The cast requires EditorControl to implement ITextBoxEditorControl. CreateEditor
		/// supplies the repository's TextBoxEditor for this.
		/// </summary>
		private ITextBoxEditorControl GetEditor()
		{
			return (ITextBoxEditorControl)this.EditorControl;
		}

		int maxLength;
		[DefaultValue(0), Category("Appearance")]
		public int MaxLength
		{
			get
			{
				return this.maxLength;
			}
			set
			{
				this.maxLength = value;
			}
		}

		bool supportHtml = false;
		[Category("Appearance"), Description("Gets or sets a value indicating whether the node control supports HTML tags in text."), DefaultValue(false)]
		public bool SupportHtml
		{
			get
			{
				return this.supportHtml;
			}
			set
			{
				if (this.supportHtml != value)
				{
					this.supportHtml = value;
					// The edit flag mirrors the property. Enabling HTML forces Editable to false,
					// and a Style change is raised only when the value actually changes.
					this.SetFlag(EditFlag.SupportHtml, value);

					if (value)
					{
						Editable = false;
					}

					OnControlChanged(eNodeControlChangeType.Style);
				}
			}
		}

		eTextWrapMode textWrapMode;
		[Category("Appearance"), Description("Gets or sets the node control's text content wrap mode.")]
		public eTextWrapMode TextWrapMode
		{
			get
			{
				return this.textWrapMode;
			}
			set
			{
				if (this.textWrapMode != value)
				{
					this.textWrapMode = value;
					// Any wrap mode except Disabled turns on the WordWrap flag.
					this.SetFlag(EditFlag.WordWrap, this.textWrapMode != eTextWrapMode.Disabled);
					OnControlChanged(eNodeControlChangeType.WrapMode);
				}

			}
		}

		private bool ShouldSerializeTextWrapMode()
		{
			return this.TextWrapMode != eTextWrapMode.Disabled;
		}

		string staticValue;
		[Category("Data"), Description("Gets or sets the static string for displaying instead of the node's field value."), DefaultValue(null)]
		public string StaticValue
		{
			get
			{
				return this.staticValue;
			}
			set
			{
				if (this.staticValue != value)
				{
					this.staticValue = value;
					// Content-change notification is raised only for a real change, compared by
					// string value.
					OnContentChanged();
				}
			}
		}

		protected override object GetValueCore(Node node, string fieldName)
		{
			// Any non-null StaticValue overrides every field lookup, whatever fieldName is asked
			// for. An empty string still overrides, and it then measures as empty and draws
			// nothing.
			if (this.StaticValue != null)
			{
				return this.StaticValue;
			}
			return base.GetValueCore(node, fieldName);
		}

		protected override Size MeasureSize(Node node, DrawContext context)
		{
			string text = this.GetValueAsString(node);
			// Null or empty text takes no space.
			if (string.IsNullOrEmpty(text))
			{
				return Size.Empty;
			}
			Font font = this.GetFont(node, context);
			return this.MeasureText(text, context, font, this.SupportHtml, this.TextWrapMode != eTextWrapMode.Disabled);
		}

		protected internal override void Draw(Node node, DrawContext context)
		{
			// A zero-width or zero-height area is skipped before the value is even read.
			if(context.Bounds.Width == 0 || context.Bounds.Height == 0)
			{
				return;
			}
			string text = this.GetValueAsString(node);
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			Font font = this.GetFont(node, context, true);

			eTextOptions options = this.SupportHtml ? eTextOptions.SupportHtml : eTextOptions.None;
			if (this.TextWrapMode != eTextWrapMode.Disabled)
			{
				options |= eTextOptions.WrapText;
			}
			// Tag highlighting is added only while the tree has it enabled.
			if (Treeview.IsTagHighlightingEnabled())
			{
				options |= eTextOptions.HighlightTag;
			}
			Color color = this.GetTextColor(node, context);
			TextLayoutHelper.DrawText(text, context, font, color, base.TextFormat, options);
		}

		protected override HtmlTextTag GetHtmlTag(Node node, DrawContext context)
		{
			string text = this.GetValueAsString(node);
			Font font = this.GetFont(node, context, true);

			// Hit-testing always parses HTML, whatever SupportHtml is set to. It also leaves out
			// the highlight option that Draw may add.
			eTextOptions options = eTextOptions.SupportHtml;
			if (this.TextWrapMode != eTextWrapMode.Disabled)
			{
				options |= eTextOptions.WrapText;
			}

			return HtmlTextHelper.HitTestTag(text, context, font, base.TextFormat, options);
		}

		protected override object CloneNewValue()
		{
			return this.GetEditorText();
		}

		protected override IEditorControl CreateEditor()
		{
			return this.Treeview.EditorRepository.TextBoxEditor;
		}

		protected override void InitializeEditor(Node node, DrawContext context, Font font)
		{
			ITextBoxEditorControl editor = this.GetEditor();
			editor.MaxLength = this.MaxLength;
			editor.Text = this.GetValueAsString(node);
			// This subscription is added on every initialization and removed in OnEditorHidden.
			// The two must stay paired, or the resize handler would run more than once per change.
			editor.TextChanged += this_TextChanged;
		}

		void this_TextChanged(object sender, EventArgs e)
		{
			this.UpdateEditor();
		}

		protected override void OnEditorShown()
		{
			this.GetEditor().SelectAll();
		}

		protected override void OnEditorHidden()
		{
			this.GetEditor().TextChanged -= this_TextChanged;
		}

		/// <summary>
		/// The width is the measured text plus a gap for the font, capped at the room left to the
		/// right of the editor, then passed to ValidateEditorWidth. For example, text 120 wide plus
		/// a gap of 10 gives 130. With a display 300 wide and the editor at X 220 it is capped to
		/// 80, then validated.
		/// </summary>
		protected override void UpdateEditor()
		{
			Size size = TextLayoutHelper.MeasureText(this.GetEditorText(), Treeview, this.EditorControl.Font);
			int newWidth = size.Width + GetEditorGapWidth(this.EditorControl.Font);

			Rectangle areaBounds = this.Treeview.NodeDisplayRectangle;
			Point editorLocation = this.EditorControl.Location;

			newWidth = Math.Min(newWidth, areaBounds.Width - editorLocation.X);

			this.ValidateEditorWidth(ref newWidth);

			this.EditorControl.Width = newWidth;
		}

		internal override void OnFlagsChanged(EditFlag flag)
		{
			// An outside change to the SupportHtml flag resets the property to false. That reset
			// has effects only when the property is currently true.
			if (flag == EditFlag.SupportHtml)
			{
				this.SupportHtml = false;
			}
		}

	}
}
