using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView.Components.ScrollBars;
using QuataVik.FlexibleTreeView.Components.Editors;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Rendering;
using QuataVik.FlexibleTreeView.Text;
using QuataVik.FlexibleTreeView.Columns.Base;
using QuataVik.FlexibleTreeView.Collections;
using QuataVik.FlexibleTreeView.Actions.ColumnChooser;
using QuataVik.FlexibleTreeView.Actions.Measuring;
using QuataVik.FlexibleTreeView.Actions;
using QuataVik.FlexibleTreeView.SerializationHelpers;
using QuataVik.FlexibleTreeView.Localization;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.FlexibleTreeView.Tooltips;
using QuataVik.FlexibleTreeView.Interface;
using QuataVik.FlexibleTreeView.Actions.Selection;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Actions.Sorting;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Controls.TabStrip;
using QuataVik.FlexibleTreeView.Events.Nodes;
using QuataVik.FlexibleTreeView.DataBinding;
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.Events.NodeControls;
using QuataVik.FlexibleTreeView.Actions.Scrolling;
using QuataVik.FlexibleTreeView.Actions.DragDrop;
using QuataVik.FlexibleTreeView.DragDrop;
using QuataVik.FlexibleTreeView.Items;
using QuataVik.FlexibleTreeView.ThirdParty.Wintellect.PowerCollections;
using QuataVik.FlexibleTreeView.Actions.Expanding;
using QuataVik.FlexibleTreeView.Events.Columns;
using QuataVik.FlexibleTreeView.Summaries.Collections;
using QuataVik.FlexibleTreeView.Drawing.Sections;
using QuataVik.FlexibleTreeView.Summaries;
using QuataVik.FlexibleTreeView.Summaries.DataProviders;
using QuataVik.FlexibleTreeView.Text.Html;
using QuataVik.FlexibleTreeView.Components.Tooltips;
using QuataVik.FlexibleTreeView.Components.ExRegistryConfigStorage;
using QuataVik.FlexibleTreeView.Columns.Controls;
using QuataVik.FlexibleTreeView.Utils;

using Registry = QuataVik.FlexibleTreeView.Components.ExRegistryConfigStorage.Registry;
internal enum TextLineBreak : int
{
	LineBreak = 0,
}
internal enum RegistryHive : int
{
	HKEY_CLASSES_ROOT = 0,
	HKEY_CURRENT_USER = 1,
	HKEY_LOCAL_MACHINE = 2,
}
