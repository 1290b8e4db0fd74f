/*
 * Holds the visual settings of a node: a font, weak, fill and inherited flags, four background
 * gradients and a sparse table of colors keyed by integer id. Edits are reported through an
 * optional callback given at construction, with Content for IsWeak and Font and Look for
 * gradients, FillEntireRow and SetColor. Clone copies the color table, font and flags onto a new
 * instance wired to a different callback, and Clear returns the settings to their defaults.
 */
using QuataVik.FlexibleTreeView.Text;
using System.Collections.Generic;
using System.Diagnostics;
using QuataVik.FlexibleTreeView.Themes;
using System;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;

namespace QuataVik.FlexibleTreeView.Nodes {

	public sealed class NodeStyle : TextContentStyle {

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly NodeChangeHandler treestyle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Dictionary<int, Color> colors;

		/// <summary>
		/// Each gradient is stored under its eColorGradient key in storage built with a reference
		/// back to this style.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly ColorGradientStorage gradients;

		/// <summary>
		/// Unlike the other flags, changing IsInherited raises no notification.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool inherited;

		/// <summary>
		/// Starts as true, and Clear sets it back to true.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool isWeak = true;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Font? font;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool filled;

		/// <summary>
		/// When no callback is passed, treestyle stays null and NotifyChanged does nothing.
		/// </summary>
		internal NodeStyle(NodeChangeHandler? treestyle) {
			this.gradients = new ColorGradientStorage(this);
			if (treestyle != null) {
				this.treestyle = treestyle;
			}
		}

		/// <summary>
		/// Gets or sets a value weak flag.
		/// </summary>
		public bool IsWeak {
			get=>isWeak;
			// Only a real change notifies, so assigning the current value triggers no update.
			set {
				if(isWeak != value) {
					isWeak = value;
					NotifyChanged(eNodeChangeType.Content);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value inherited flag.
		/// </summary>
		public bool IsInherited {
			get=>inherited;
			set {
				inherited = value;
			}
		}

		/// <summary>
		/// Gets or sets the font of the node.
		/// </summary>
		public Font? Font {
			get=>font;
			set {
				// Font does not overload equality, so this compares references; an equal but
				// distinct Font instance still counts as a change.
				if (this.font != value) {
					this.font = value;
					NotifyChanged(eNodeChangeType.Content);
				}
			}
		}

		internal bool HasColors() =>
			colors != null;

		[SuppressMessage("Style", "IDE1006:Stili di denominazione", Justification = "<In sospeso>")]
		[System.ComponentModel.Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
		public ColorGradient BgndEnabledColor {
			get => gradients.Lookup(eColorGradient.NodeBkgnd, true, false);
			set {
				// Unlike FillEntireRow, each gradient setter notifies on every assignment, even
				// when the same gradient is assigned again.
				gradients.AssignGradient(eColorGradient.NodeBkgnd, value, true);
				NotifyChanged(eNodeChangeType.Look);
			}
		}

		[SuppressMessage("Style", "IDE1006:Stili di denominazione", Justification = "<In sospeso>")]
		[System.ComponentModel.Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
		public ColorGradient BgndEnabledInactiveColor {
			get => gradients.Lookup(eColorGradient.NodeBkgndInactive, true, false);
			set {
				gradients.AssignGradient(eColorGradient.NodeBkgndInactive, value, true);
				NotifyChanged(eNodeChangeType.Look);
			}
		}

		[SuppressMessage("Style", "IDE1006:Stili di denominazione", Justification = "<In sospeso>")]
		[System.ComponentModel.Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
		public ColorGradient BgndDisabledColor {
			get => gradients.Lookup(eColorGradient.NodeBkgndDisabled, true, false);
			set {
				gradients.AssignGradient(eColorGradient.NodeBkgndDisabled, value, true);
				NotifyChanged(eNodeChangeType.Look);
			}
		}

		[SuppressMessage("Style", "IDE1006:Stili di denominazione", Justification = "<In sospeso>")]
		[System.ComponentModel.Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
		public ColorGradient BgndDisabledInactiveColor {
			get => gradients.Lookup(eColorGradient.NodeBkgndDisabledInactive, true, false);
			set {
				gradients.AssignGradient(eColorGradient.NodeBkgndDisabledInactive, value, true);
				NotifyChanged(eNodeChangeType.Look);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [fills entire row].
		/// </summary>
		public bool FillEntireRow {
			get=>filled;
			set {
				if(filled != value) {
					filled = value;
					NotifyChanged(eNodeChangeType.Look);
				}
			}
		}

		public override Color GetColor(int colorId) {

			Dictionary<int, Color>? colors = this.colors;

			// The table is null until the first SetColor, so in that state, and for any id never
			// assigned, the result is Color.Empty.
			if (colors == null) {
				return Color.Empty;
			}
			if (colors.TryGetValue(colorId, out Color color)) {
				return color;
			}
			return Color.Empty;
		}

		public override void SetColor(int colorId, Color colorValue) {
			// The table is created lazily, which keeps HasColors false until a color is set; every
			// call notifies, even for an unchanged value.
			if (colors == null) {
				colors = new Dictionary<int, Color>();
			}
			colors[colorId] = colorValue;
			NotifyChanged(eNodeChangeType.Look);
		}

		void NotifyChanged(eNodeChangeType changeType) {
			// The callback is read into a local before the null check; its second argument is
			// always false here.
			var node = treestyle;
			if (node == null) {
				return;
			}
			node(changeType, false);
		}

		internal NodeStyle Clone(NodeChangeHandler styler) {
			// The clone reports changes to styler, not to this instance's callback.
			var that = new NodeStyle(styler);
			if (colors != null) {
				// A new dictionary is built, so a later SetColor on either instance does not
				// affect the other.
				that.colors = new Dictionary<int, Color>(colors);
			}
			that.IsInherited = IsInherited;
			if (this.Font != null) {
				// The clone gets its own Font object, built from the same font and style.
				that.font = new Font(this.font, this.font.Style);
			}
			// Fields are assigned directly, so copying raises no notifications on the clone.
			that.isWeak = isWeak;
			that.filled = filled;
			return that;
		}

		public override void Clear() {
			// The flags and font are reset through their setters, so each one notifies only if its
			// value actually changes.
			base.Clear();
			this.BgndDisabledColor.Clear();
			this.BgndDisabledInactiveColor.Clear();
			this.BgndEnabledColor.Clear();
			this.BgndEnabledInactiveColor.Clear();
			this.IsInherited = false;
			this.Font = null;
			this.IsWeak = true;
			this.FillEntireRow = false;
		}
	}
}
