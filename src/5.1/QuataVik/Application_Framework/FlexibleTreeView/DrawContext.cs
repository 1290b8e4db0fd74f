#region Usings

using QuataVik.FlexibleTreeView.Nodes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace QuataVik.FlexibleTreeView
{
  /// <summary>
  /// Stores all information common for paint tasks.
  /// </summary>
  public sealed partial class DrawContext : IDisposable
  {
    #region Fields

    private FlexibleTreeView treeview;

    /// <summary>
    /// Gets or sets graphics, that is used in the paining tasks. 
    /// </summary>
    public Graphics Graphics;

    /// <summary>
    /// Gets or Sets the node being processed.
    /// </summary>
    public Node Node;

    /// <summary>
    /// Gets or sets whether the paintin is performed in the editable state.
    /// </summary>
    public bool IsEnabled;

    /// <summary>
    /// Gets or sets wether owner is focused or not.
    /// </summary>
    public bool IsFocused;

    internal bool isFirstRow;

    internal bool isNewItemBar; 

    /// <summary>
    /// Gets tree view rectangle.
    /// </summary>
    public Rectangle Bounds;

    /// <summary>
    /// Contains whole object rectangle including icon and node image.
    /// </summary>
    public Rectangle ObjectContentFullBounds;

    /// <summary>
    /// Node rectangle size.
    /// </summary>
    internal Size ObjectContentFullBoundsSize;

    /// <summary>
    /// Bounds and clip are saved on separate LIFO stacks. Each save must be matched by a restore of
    /// the same kind, and restoring from an empty stack throws InvalidOperationException.
    /// </summary>
    private readonly Stack<Rectangle> stack_bounds;
    private Rectangle clip;

    private readonly Stack<Rectangle> stack_clip;

    /// <summary>
    /// Node states.
    /// </summary>
    public eNodeSelectionState SelectionState;

    /// <summary>
    /// Gets the method which return color for the specified color identifier.
    /// </summary>
    public GetColorHandler GetColor;

    public GetColorGradientHandler GetColorGradient;

    internal ntSelectedColumn pSelectedColumn;

    /// <summary>
    /// Mouse position.
    /// </summary>
    private Point mousePosition;

    internal TextStyle TextStyle;
    private object owner;
    private object parameters;

    /// <summary>
    /// The Graphics is created on the given image and released by Dispose; the image itself is not
    /// disposed here. With a null tree view, GetColor, GetColorGradient and TextStyle stay unset.
    /// </summary>
    internal DrawContext(FlexibleTreeView pTreeview, Image pImage)
    {
      this.treeview = pTreeview;
      this.IsEnabled = false;
      this.Graphics = Graphics.FromImage(pImage);

      this.Bounds = Rectangle.Empty;
      this.stack_bounds = new Stack<Rectangle>();
      this.stack_clip = new Stack<Rectangle>();

      this.SelectionState = eNodeSelectionState.None;
      this.ObjectContentFullBoundsSize = Size.Empty;

      if (pTreeview != null)
      {
        this.GetColor = new GetColorHandler(pTreeview.GetColor);
        this.GetColorGradient = new GetColorGradientHandler(pTreeview.GetColorGradient);
        this.TextStyle = pTreeview.TextStyle;
      }
    }

    #endregion Fields

    /// <summary>
    /// One shared instance serves every call of the static IsObjectVisible. Its tree view and state
    /// are overwritten on each call, so it is used only while its monitor is held.
    /// </summary>
    private static DrawContext instance = new DrawContext();

    #region Properties

    /// <summary>
    /// Gets the Tree view.
    /// </summary>
    public FlexibleTreeView Treeview { get { return treeview; }  }

    private void SetTreeview(FlexibleTreeView tree)
    {
      treeview = tree;
    }

    /// <summary>
    /// Gets whether node is selected.
    /// </summary>
    public bool IsSelected
    {
      get
      {
        if ((SelectionState & eNodeSelectionState.IsSelected) != 0)
          return true;

        // A focused node counts as selected even without the IsSelected flag.
        return !((SelectionState & eNodeSelectionState.IsFocused) == 0);
      }
    }

    /// <summary>
    /// Gets the default font.
    /// </summary>
    public Font DefaultFont { get { return this.Treeview.Font; } }

    #endregion Properties

    #region Methods
    /// <summary>
    /// Returns current clip bounds.
    /// </summary>
    /// <returns></returns>
    internal Rectangle GetClip()
    {
      return this.clip;
    }

    /// <summary>
    /// Returns current mouse position in the treeview coordinates.
    /// </summary>
    /// <returns></returns>
    internal Point GetMousePosition()
    {
      Point p = Treeview.PointToClient(Control.MousePosition);
      // Only X is shifted by the horizontal scroll, which puts the point in content coordinates; Y
      // stays in client coordinates.
      p.X += this.Treeview.ScrollXShift;
      return p;
    }

    /// <summary>
    /// Gets whether mouse is within current bounds.
    /// </summary>
    public bool IsMouseWithinBounds
    {
      get { return Bounds.Contains(this.mousePosition); }
    }

    /// <summary>
    /// Gets or sets object, that provides the drawing context.
    /// </summary>
    public object Owner 
    { 
      get { return owner; }
      set { owner = value; } 
    }

    public object Parameters 
    {
      get { return parameters; }
      set { parameters = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Releases the graphics resources by calling the graphics dispose method.
    /// </summary>
    public void Dispose()
    {
      if (Graphics != null)
        Graphics.Dispose();
    }

    /// <summary>
    /// Resets bounds information.
    /// </summary>
    public void Reset()
    {
      // Only the histories and the Graphics clip are cleared; Bounds and the stored clip value
      // keep their current values.
      this.stack_bounds.Clear();
      this.stack_clip.Clear();
      Graphics.ResetClip();
    }

    /// <summary>
    /// Stores current bounds in internal storage. The bounds are not changed.
    /// </summary>
    public void SaveCurrentBounds()
    {
      stack_bounds.Push(Bounds);
    }

    /// <summary>
    /// Saves current bound in internal storage, and set new bounds.
    /// </summary>
    /// <param name="pRect">New bounds.</param>
    public void SaveAndSetBounds(Rectangle pRect)
    {
      stack_bounds.Push(Bounds);
      Bounds = pRect;
    }

    internal void SaveAndSetBounds(ref Rectangle pRect)
    {
      stack_bounds.Push(Bounds);
      Bounds = pRect;
    }

    /// <summary>
    /// Returns bound.
    /// </summary>
    public void RestoreBounds()
    {
      if (stack_bounds.Count == 0)
        throw new System.InvalidOperationException();

      Bounds = stack_bounds.Pop();
    }

    /// <summary>
    /// Saves current clio and sets new one.
    /// </summary>
    /// <param name="pClipArea">New clip area.</param>
    /// <param name="pSaveOldToHistory">Indicates whete old clip should be saved in internal storage.</param>
    public void SetClip(Rectangle pClipArea, bool pSaveOldToHistory)
    {
      // Without saving, the current clip is dropped, so the next RestoreClip returns to an earlier
      // saved clip.
      if (pSaveOldToHistory)
        stack_clip.Push(clip);

      clip = pClipArea;
      Graphics.SetClip(clip);
    }

    internal void SetClip(ref Rectangle pClipArea, bool pSaveOldToHistory)
    {
      if (pSaveOldToHistory)
        stack_clip.Push(clip);

      clip = pClipArea;
      Graphics.SetClip(clip);
    }

    /// <summary>
    /// Saves current clio and sets new one.
    /// </summary>
    /// <param name="pClipArea">New clip area.</param>
    /// <param name="pSaveOldToHistory">Indicates whete old clip should be saved in internal storage.</param>
    public void AddClip(ref Rectangle pClipArea, bool pSaveOldToHistory)
    {
      if (pSaveOldToHistory)
        stack_clip.Push(clip);

      // This narrows the clip rather than replacing it. (0,0,100,100) with (50,50,100,100) gives
      // (50,50,50,50), and areas that do not overlap give an empty clip.
      clip.Intersect(pClipArea);

      Graphics.SetClip(clip);
    }
    /// <summary>
    /// Saves current clip are in the internal storage.
    /// </summary>
    public void SaveCurrentClip()
    {
      stack_clip.Push(clip);
    }

    /// <summary>
    /// Saves current clip area in the internal storage and sets current bound as new clip area.
    /// </summary>
    /// <param name="pSaveOldToHistory">Indicates whether old clip area should be stored in internal storage.</param>
    public void SetClipFromBounds(bool pSaveOldToHistory)
    {
      if (pSaveOldToHistory)
        stack_clip.Push(clip);

      clip = Bounds;     
      Graphics.SetClip(clip);
    }

    /// <summary>
    /// Restores clio from internal storage.
    /// </summary>
    public void RestoreClip()
    {
      if (stack_clip.Count == 0)
        throw new System.InvalidOperationException();

      clip = stack_clip.Pop();
      Graphics.SetClip(clip);
    }

    internal void Start(Node pNode, int mouse_X)
    {
      // State and column are reset before PrepareSelectionState fills them through this context.
      // The mouse position read afterwards feeds IsMouseWithinBounds.
      this.SelectionState = eNodeSelectionState.None;
      this.pSelectedColumn = ntSelectedColumn.cmNodeContent;
      this.Treeview.PrepareSelectionState(pNode, mouse_X, this);

      this.mousePosition = this.GetMousePosition();
    }

    
    /// <summary>
    /// Returns whether node with specified parameters should be visible.
    /// </summary>
    /// <param name="pTreeview">Treeview that contain the node.</param>
    /// <param name="pNode">Node whose visibility has to be checked.</param>
    /// <param name="pVisibility">Information about states at which object should be visible.</param>
    /// <returns>The result can be -1 of funtion call failed, 0 if object not visible, 1 if object is visible.</returns>
    public static int IsObjectVisible(FlexibleTreeView pTreeview, Node pNode, eObjectVisibility pVisibility)
    {
      if (pTreeview == null)
        throw new ArgumentNullException("pTreeview");

      if (pNode == null)
        throw new ArgumentNullException("pNode");

      bool flag = false;
      DrawContext instance = DrawContext.instance;
      try
      {
        // The flag is set only once the lock is taken, so finally releases the lock only if it was
        // acquired.
        System.Threading.Monitor.Enter(instance, ref flag);
        instance.SetTreeview(pTreeview);
        return instance.IsObjectVisible(pNode, pVisibility, true);
      }
      finally
      {
        if (flag)
          System.Threading.Monitor.Exit(instance);
      }
    }

    internal int IsObjectVisible(Node pNode, eObjectVisibility pVisibility, bool pPrepareContext)
    {
      // None and Always are tested by equality before any flag test, and they return without
      // preparing the context.
      if (pVisibility == eObjectVisibility.None)
        return 0;
      else if (pVisibility == eObjectVisibility.Always)
        return 1;

      if (pPrepareContext)
        Start(pNode, -1);

      // GeneralNode applies only to a node with no selection state.
      if (SelectionState == eNodeSelectionState.None)
      {
        if ((pVisibility & eObjectVisibility.GeneralNode) != 0)
          return 1;
      }
      else
      {
        bool focused = ((SelectionState & eNodeSelectionState.IsFocused) != 0);
        if ((pVisibility & eObjectVisibility.FocusedNode) != 0)
        {
          if (focused)
            return 1;
        }

        // A node that is both selected and focused matches only through FocusedNode.
        if (((pVisibility & eObjectVisibility.SelectedNode) != 0) &&
            ((SelectionState & eNodeSelectionState.IsSelected) != 0) &&
            !focused)
          return 1;

        if (((pVisibility & eObjectVisibility.HotNode) != 0) &&
            ((SelectionState & eNodeSelectionState.IsHot) != 0))
          return 1;

        if (((pVisibility & eObjectVisibility.SoftSelectedNode) != 0) &&
            ((SelectionState & eNodeSelectionState.IsSoftSelect) != 0))
          return 1;
      }

      // Reached when none of the requested flags match the node state, so callers get -1 here
      // rather than 0.
      return -1;
    }
    /// <summary>
    /// Returns text color using the current node state.
    /// </summary>
    /// <returns></returns>
    public eTextColor GetTextColorId()
    {
      // The cases compare the whole state value, so only these exact combinations pick a state
      // color. In the first row, focused and selected states fall through to the plain text
      // colors; hot and soft-select states do not check the row.
      switch (this.SelectionState)
      {
        case eNodeSelectionState.Focused:
          if (this.isFirstRow)
            break;
          if (!IsEnabled)
            return eTextColor.TextDisabledFocused;

          return eTextColor.TextEnabledFocused;

        case eNodeSelectionState.FocusedInactive:
          if (this.isFirstRow)
            break;
          if (!IsEnabled)
            return eTextColor.TextDisabledFocused;

          return eTextColor.TextEnabledFocusedInactive;

        case eNodeSelectionState.Selected:
          if (this.isFirstRow)
            break;
          if (!IsEnabled)
            return eTextColor.TextDisabledSelected;

          return eTextColor.TextEnabledSelected;

        case eNodeSelectionState.SelectedInactive:
          if (this.isFirstRow)
            break;
          if (!IsEnabled)
            return eTextColor.TextDisabledSelected;

          return eTextColor.TextEnabledSelectedInactive;

        case eNodeSelectionState.Hot:
        case eNodeSelectionState.SoftSelect:
          if (!IsEnabled)
            return eTextColor.TextDisabledHot;

          return eTextColor.TextEnabledHot;

        case eNodeSelectionState.HotInactive:
        case eNodeSelectionState.SoftSelectInactive:
          if (!IsEnabled)
            return eTextColor.TextDisabledHot;

          return eTextColor.TextEnabledHotInactive;

        default:
          break;
      }

      if (!IsEnabled)
        return eTextColor.TextDisabled;

      // The fallback uses the owner's focus, not the node state, to choose between active and
      // inactive text.
      return this.IsFocused ? eTextColor.TextEnabled : eTextColor.TextEnabledInactive;
    }

    #endregion
  }
}
