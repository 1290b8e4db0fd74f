/*
 * Shows an image per node, taken either from the tree's state images for parent nodes or from a
 * bound data field, with an optional hover field used for the hot or selected node. A value may be
 * a plain Image or an ImageAnimationContext. With SupportAnimation on, the control registers a
 * callback with HandlerRegistry under AnimationDelay; the callback refreshes the tree, and each
 * redraw picks the frame from that delay's channel counter. Registration has to be undone with the
 * same delay it was made with, and the SupportAnimation, AnimationDelay and Dispose paths keep
 * that order.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Drawing.Animations;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView.NodeControls
{
  public class NodeImage : BindableControl
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool f_UseStateImages;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool f_SupportAnimation;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string f_HoverDataFieldName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool f_UseHoverImageForSelectedNode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int f_AnimationDelay = 50;

    public NodeImage()
    {
      DataFieldName = "Value";
    }

    [Description("Gets or sets a value indicating whether the node control retrieves images from the FlexibleTreeView.StateImages collection or from node instance.")]
    [DefaultValue(false)]
    [Category("Appearance")]
    public bool UseStateImages
    {
      get { return f_UseStateImages; }
      set
      {
        if (f_UseStateImages != value)
        {
          f_UseStateImages = value;
          OnControlChanged(eNodeControlChangeType.UseStateImages);
        }
      }
    }

    protected override bool ShouldSerializeDataFieldName()
    {
      return DataFieldName != "Value";
    }

    protected internal override bool StaticContent
    {
      get { return true; }
    }

    [Description("Gets or sets a value indicating whether node control supports images animation.")]
    [Category("Animation")]
    [DefaultValue(false)]
    [SuppressMessage("ReSharper", "RedundantCheckBeforeAssignment")]
    public bool SupportAnimation
    {
      get { return f_SupportAnimation; }
      set
      {
        if (f_SupportAnimation != value)
        {
          // Unsubscribes while the old value is still true and subscribes only after the new value
          // is stored, so there is never more than one registration per control.
          if (f_SupportAnimation) StopAnimation(false);
          f_SupportAnimation = value;
          if (value) StopAnimation(true);
          OnContentChanged();
        }
      }
    }

    [Description("Gets or sets the images animation delay in milliseconds.")]
    [Category("Animation")]
    [DefaultValue(50)]
    public int AnimationDelay
    {
      get { return f_AnimationDelay; }
      set
      {
        // Zero or negative delays are ignored and the old value is kept.
        if (f_AnimationDelay != value && value > 0)
        {
          if (SupportAnimation)
          {
            // The registration is keyed by delay, so it is removed under the old value before the
            // field changes and re-added under the new one.
            StopAnimation(false);
            f_AnimationDelay = value;
            StopAnimation(true);
          }
          else
          {
            f_AnimationDelay = value;
          }
        }
      }
    }

    [Description("Gets or sets the node's property name where a bigger image (aka preview) is stored to display in this node control when it is under the mouse cursor.")]
    [Category("Data")]
    [DefaultValue((string) null)]
    public string HoverDataFieldName
    {
      get { return f_HoverDataFieldName; }
      set { f_HoverDataFieldName = value; }
    }

    [Description("Gets or sets a value indicating whether to use an image whose name is defined in the HoverDataFieldName property for selected or focused nodes as well.")]
    [Category("Appearance")]
    [DefaultValue(false)]
    public bool UseHoverImageForSelectedNode
    {
      get { return f_UseHoverImageForSelectedNode; }
      set { f_UseHoverImageForSelectedNode = value; }
    }

    [SuppressMessage("ReSharper", "RedundantOverriddenMember")]
    protected override void Dispose(bool disposing)
    {
      // Removes the animation callback so the registry no longer calls into a disposed control.
      if (disposing && SupportAnimation) StopAnimation(false);
      base.Dispose(disposing);
    }

    protected override Size MeasureSize(Node node, DrawContext context)
    {
      Image image = GetImage(node);
      return image == null ? Size.Empty : image.Size;
    }
    
    protected internal override void Draw(Node node, DrawContext context)
    {
      // The image fills ObjectContentFullBounds; a null image from GetImage is passed on as is.
      GraphicsHelper.DrawImage(GetImage(node), context, ref context.ObjectContentFullBounds);
    }

    protected internal override void MouseEnter(MouseActionArgs args)
    {
      base.MouseEnter(args);
      // With a hover field set, entering or leaving the node changes which field GetImage reads,
      // so content is redrawn.
      if (!string.IsNullOrEmpty(HoverDataFieldName)) OnContentChanged();
    }

    protected internal override void MouseLeave(MouseActionArgs args)
    {
      base.MouseLeave(args);
      if (!string.IsNullOrEmpty(HoverDataFieldName)) OnContentChanged();
    }

    protected virtual Image GetImage(Node node)
    {
      // With state images, any node that has children shows the expanded or collapsed group image,
      // whatever its data field holds.
      if (UseStateImages && node.HasChildren)
      {
        return node.Expanded
                 ? Treeview.StateImages.GroupExpanded
                 : Treeview.StateImages.GroupCollapsed;
      }
      
      // && binds tighter than ||, so the hover field is read when it is set and the node is the
      // hot node, or when the node is selected and UseHoverImageForSelectedNode is on.
      string name = !string.IsNullOrEmpty(HoverDataFieldName) &&
                    HostingHotNode == node || node.IsSelected && UseHoverImageForSelectedNode
                      ? HoverDataFieldName
                      : DataFieldName;

      object value = GetValueCore(node, name);
      if (value == null) return null;

      Image image = value as Image;
      if (image != null) return image;

      ImageAnimationContext context = value as ImageAnimationContext;
      return context == null
               ? null
               : SupportAnimation
                   ? context.GetFrame(HandlerRegistry.FindChannel(AnimationDelay).GetCount())
                   : context.GetFirstFrame();
    }

    private void StopAnimation(bool toAttach)
    {
      if (toAttach)
      {
        // Both branches pass the ValueCallback overload below, which refreshes the tree on each
        // tick; true subscribes and false unsubscribes.
        HandlerRegistry.Subscribe(AnimationDelay, new ValueCallback(StopAnimation));
      }
      else
      {
        HandlerRegistry.Unsubscribe(AnimationDelay, new ValueCallback(StopAnimation));
      }
    }

    private void StopAnimation(PeriodicNotifier notifier)
    {
      FlexibleTreeView treeview = Treeview;
      if (treeview != null && treeview.IsHandleCreated && !treeview.IsDisposed)
      {
        // The tick can arrive off the UI thread, so Refresh is marshalled through Invoke and
        // skipped while the tree has no handle or is disposed.
        treeview.Invoke((MethodInvoker) treeview.Refresh);
      }
    }

    [SuppressMessage("ReSharper", "RedundantBaseQualifier")]
    public override eCompareResult CompareNodes(Node node1, Node node2)
    {
      if (ReferenceEquals(node1, node2)) return eCompareResult.Equal;

      Image image1 = GetImage(node1);
      Image image2 = GetImage(node2);

      // Only the presence of an image is compared: two nodes both with images, or both without,
      // are Equal, and a node with an image ranks Higher than one without.
      if (ReferenceEquals(image1, image2) || image1 != null && image2 != null) return eCompareResult.Equal;

      return image1 != null ? eCompareResult.Higher : eCompareResult.Lower;
    }
  }
}
