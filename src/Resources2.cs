/// <summary>
/// Supplies the program's images and texts from a resource set, looked up by name through one
/// lazily created resource manager and an optional culture override. Every accessor gets the shared
/// manager from GetResourceManager and passes resourceCulture, so SetCulture affects all later
/// lookups. Names come either from ResourceStrings.GetString with an integer id or from a literal.
/// Image lookups go through PlaceholderResourceManager.GetObject, which returns the stored object
/// when it is found and otherwise a new bitmap sized from its sizes table; text lookups use the
/// inherited GetString, which has no such fallback.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class Resources2 {
    
    /// <summary>
    /// Null until the first GetResourceManager call stores the instance; later calls reuse it.
    /// </summary>
    private static global::System.Resources.ResourceManager resourceManager;
    
    /// <summary>
    /// Null until SetCulture is called; with a null culture, ResourceManager looks up resources for
    /// the thread's CurrentUICulture.
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;

    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (object.ReferenceEquals(resourceManager, null)) {
            // The base name is whatever ResourceStrings.GetString returns for that id. Passing
            // this assembly makes the manager search it and its satellite assemblies.
            global::System.Resources.ResourceManager temp = new PlaceholderResourceManager(ResourceStrings.GetString(-552949900), typeof(Resources2).Assembly);
            resourceManager = temp;
        }
        return resourceManager;
    }
    
    /// <summary>
    ///   Returns the culture used for all resource lookups of this class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo GetCulture() {
        // Returns null until SetCulture has stored a culture.
        return resourceCulture;
    }
    
    /// <summary>
    ///   Overrides the current thread's CurrentUICulture property for all
    ///   resource lookups using this strongly typed resource class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static void SetCulture(global::System.Globalization.CultureInfo culture) {
        // Passing null returns lookups to the current UI culture; strings and images that were
        // already returned do not change.
        resourceCulture = culture;
    }
    
    internal static global::System.Drawing.Bitmap Image01() {
        // The key is produced by ResourceStrings.GetString; if that key has no stored image and no
        // entry in sizes, the result is a 16 x 16 bitmap. If a stored object of another type is
        // found under the key, the cast throws InvalidCastException.
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552949889), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image02() {
        // On the placeholder path each call builds a new Bitmap, so two calls never return the
        // same object.
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552949943), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image03() {
        // Nothing is cached in this method, so every call repeats the lookup and, when the image
        // is missing, the placeholder allocation.
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552949927), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image04() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552949846), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image05() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552949832), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image06() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552949872), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap ColumnChooserIcon() {
        // Supplies the image for the chooser item in ColumnHeaderBehavior.BuildContextMenu;
        // because a missing image becomes a placeholder, building that menu does not fail on it.
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552949777), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static string PasteNoCellsMessage() {
        // Text lookups go to the inherited GetString, not the overridden GetObject. A name absent
        // from a found resource set gives null, and the lack of any usable resource set raises
        // MissingManifestResourceException instead of producing a placeholder.
        return GetResourceManager().GetString(ResourceStrings.GetString(-552949765), resourceCulture);
    }
    
    internal static string PasteTypeMismatchMessage() {
        // Returns the text as stored, with no formatting applied here.
        return GetResourceManager().GetString(ResourceStrings.GetString(-552949794), resourceCulture);
    }
    
    internal static string TypesReadOnlyMessage() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552950724), resourceCulture);
    }
    
    internal static string ItemNotInTreeViewMessage() {
        // The culture is read at each call, so text fetched after SetCulture follows the new
        // culture while text fetched earlier keeps the old one.
        return GetResourceManager().GetString(ResourceStrings.GetString(-552950768), resourceCulture);
    }
    
    internal static string AlreadyInEditModeMessage() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552950678), resourceCulture);
    }
    
    internal static string InvalidXmlMessage() {
        // Like the other text accessors, it caches nothing here; each call asks the manager again.
        return GetResourceManager().GetString(ResourceStrings.GetString(-552950706), resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap Image07() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552950612), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image08() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552950655), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static string SortAscendingSuffix() {
        // The lookup depends only on the id passed to ResourceStrings.GetString, not on this
        // method's name, so renaming the method leaves the resource it reads unchanged.
        return GetResourceManager().GetString(ResourceStrings.GetString(-552950548), resourceCulture);
    }
    
    internal static string SortDescendingSuffix() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552950589), resourceCulture);
    }
    
    internal static string KeepGroupText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552950493), resourceCulture);
    }
    
    internal static string KeepLastText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552950528), resourceCulture);
    }
    
    internal static string KeepMaxText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552950426), resourceCulture);
    }
    
    internal static string KeepMinText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552950460), resourceCulture);
    }
    
    internal static string KeepNoneText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552950434), resourceCulture);
    }
    
    internal static string ToggleGroupText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552950346), resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap Image09() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552950385), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image10() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552950381), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap FitColumnIcon() {
        // Supplies the image of the fit-column item in BuildContextMenu; its key comes from
        // ResourceStrings, so its placeholder is 16 x 16 unless that key is listed in sizes.
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552950298), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image11() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552950282), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image12() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552950280), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image13() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552950334), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image14() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552945117), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image15() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552945137), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image16() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552945046), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image17() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552945072), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image18() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944975), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image19() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944995), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image20() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944905), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image21() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944952), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image22() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944842), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image23() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944865), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image24() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944825), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image25() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944726), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image26() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944753), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image27() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944670), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image28() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944690), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap SortAscendingIcon() {
        // Image of the ascending sort item in BuildContextMenu; on the placeholder path, a new
        // bitmap is made for each menu that is built.
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944676), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap SortDescendingIcon() {
        // Image of the descending sort item in BuildContextMenu, looked up exactly as
        // SortAscendingIcon is.
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552945630), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image29() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552945615), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image30() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552945605), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image31() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552945644), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static string ClearSortingText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552945568), resourceCulture);
    }
    
    internal static string CustomizeColumnsText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552945591), resourceCulture);
    }
    
    internal static string AutoFitColumnsText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552945495), resourceCulture);
    }
    
    internal static string AutoSizeAllColumnsText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552945528), resourceCulture);
    }
    
    internal static string AutoSizeColumnText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552945424), resourceCulture);
    }
    
    internal static string ClearAllSortingText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552945449), resourceCulture);
    }
    
    internal static string ColumnOptionsText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552945365), resourceCulture);
    }
    
    internal static string AscendingText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552945387), resourceCulture);
    }
    
    internal static string DescendingText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552945295), resourceCulture);
    }
    
    internal static string ColumnChooserText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552945328), resourceCulture);
    }
    
    internal static string GroupByColumnText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552945231), resourceCulture);
    }
    
    internal static string UngroupText() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552945264), resourceCulture);
    }
    
    internal static global::System.Drawing.Bitmap Image32() {
        // Whatever the manager yields is cast to Bitmap; because PlaceholderResourceManager
        // replaces a null result, this never returns null.
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552945176), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image33() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552945195), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image34() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944084), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image35() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944075), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image36() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944125), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap AddIcon() {
        // Unlike the id-based accessors, this key is the literal text, so the resource must be
        // stored under exactly this name; AddIcon has no entry in sizes, so a missing one becomes
        // a 16 x 16 bitmap.
        object obj = GetResourceManager().GetObject("AddIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap DeleteIcon() {
        // The literal keys from DeleteIcon through None are all absent from sizes, so each of them
        // that is missing also falls back to 16 x 16.
        object obj = GetResourceManager().GetObject("DeleteIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap MoveUpIcon() {
        object obj = GetResourceManager().GetObject("MoveUpIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap MoveDownIcon() {
        object obj = GetResourceManager().GetObject("MoveDownIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap AlignLeftIcon() {
        object obj = GetResourceManager().GetObject("AlignLeftIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap AlignCenterIcon() {
        object obj = GetResourceManager().GetObject("AlignCenterIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap AlignRightIcon() {
        object obj = GetResourceManager().GetObject("AlignRightIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap SumIcon() {
        object obj = GetResourceManager().GetObject("SumIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap CountIcon() {
        object obj = GetResourceManager().GetObject("CountIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap AverageIcon() {
        object obj = GetResourceManager().GetObject("AverageIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap MinIcon() {
        object obj = GetResourceManager().GetObject("MinIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap MaxIcon() {
        object obj = GetResourceManager().GetObject("MaxIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap ShowColorPicker() {
        object obj = GetResourceManager().GetObject("ShowColorPicker", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap None() {
        // The key "None" is matched case-sensitively, both by the default ResourceManager lookup
        // and by sizes.
        object obj = GetResourceManager().GetObject("None", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image_PlusOutlineMinus() {
        // Listed in sizes at 9 x 9, the same as Image_PlusOutlinePlus, so the two placeholders
        // match.
        object obj = GetResourceManager().GetObject("Image_PlusOutlineMinus", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image_PlusOutlinePlus() {
        object obj = GetResourceManager().GetObject("Image_PlusOutlinePlus", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image_ColumnSortUp() {
        // Listed at 9 x 5, the same as Image_ColumnSortDown.
        object obj = GetResourceManager().GetObject("Image_ColumnSortUp", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image_ColumnSortDown() {
        object obj = GetResourceManager().GetObject("Image_ColumnSortDown", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image_ColumnMovedDown() {
        // Listed at 9 x 9, the same as Image_ColumnMinimalMovedDown.
        object obj = GetResourceManager().GetObject("Image_ColumnMovedDown", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image_ColumnMinimalMovedDown() {
        object obj = GetResourceManager().GetObject("Image_ColumnMinimalMovedDown", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image_ColumnScratch() {
        // Listed at 7 x 4, the smallest entry in sizes, which it shares with cae.
        object obj = GetResourceManager().GetObject("Image_ColumnScratch", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap bzb() {
        // Listed in sizes at 9 x 9, like bzc, bzw and bzx.
        object obj = GetResourceManager().GetObject("bzb", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap bzc() {
        object obj = GetResourceManager().GetObject("bzc", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap bzq() {
        // Listed at 13 x 13, as are bzr through bzv, bzy, bzz, caa and cab.
        object obj = GetResourceManager().GetObject("bzq", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap bzr() {
        object obj = GetResourceManager().GetObject("bzr", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap bzs() {
        object obj = GetResourceManager().GetObject("bzs", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap bzt() {
        object obj = GetResourceManager().GetObject("bzt", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap bzu() {
        object obj = GetResourceManager().GetObject("bzu", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap bzv() {
        object obj = GetResourceManager().GetObject("bzv", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap bzw() {
        // Listed at 9 x 9 like bzx, which breaks the run of 13 x 13 entries around it.
        object obj = GetResourceManager().GetObject("bzw", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap bzx() {
        object obj = GetResourceManager().GetObject("bzx", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap bzy() {
        object obj = GetResourceManager().GetObject("bzy", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap bzz() {
        object obj = GetResourceManager().GetObject("bzz", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap caa() {
        object obj = GetResourceManager().GetObject("caa", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap cab() {
        object obj = GetResourceManager().GetObject("cab", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap cac() {
        // Listed at 9 x 5, matching cad, Image_ColumnSortUp and Image_ColumnSortDown.
        object obj = GetResourceManager().GetObject("cac", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap cad() {
        object obj = GetResourceManager().GetObject("cad", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap cae() {
        // Listed at 7 x 4, matching Image_ColumnScratch.
        object obj = GetResourceManager().GetObject("cae", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    /// <summary>
    ///   The images of this class are not in the assembly: every image it does not find is a blank
    ///   placeholder of the size its caller draws (16 x 16 unless listed).
    /// </summary>
    private sealed class PlaceholderResourceManager : global::System.Resources.ResourceManager {
        
        /// <summary>
        /// Keys are matched with the default ordinal, case-sensitive comparer, and any name without
        /// an entry falls back to 16 x 16. For example, "Image_ColumnScratch" gives 7 x 4 and
        /// "AddIcon" gives 16 x 16. The table is static and read-only, and only GetObject reads it.
        /// </summary>
        private static readonly global::System.Collections.Generic.Dictionary<string, global::System.Drawing.Size> sizes = new global::System.Collections.Generic.Dictionary<string, global::System.Drawing.Size> {
            { "Image_PlusOutlineMinus", new global::System.Drawing.Size(9, 9) },
            { "Image_PlusOutlinePlus", new global::System.Drawing.Size(9, 9) },
            { "Image_ColumnSortUp", new global::System.Drawing.Size(9, 5) },
            { "Image_ColumnSortDown", new global::System.Drawing.Size(9, 5) },
            { "Image_ColumnMovedDown", new global::System.Drawing.Size(9, 9) },
            { "Image_ColumnMinimalMovedDown", new global::System.Drawing.Size(9, 9) },
            { "Image_ColumnScratch", new global::System.Drawing.Size(7, 4) },
            { "bzb", new global::System.Drawing.Size(9, 9) },
            { "bzc", new global::System.Drawing.Size(9, 9) },
            { "bzq", new global::System.Drawing.Size(13, 13) },
            { "bzr", new global::System.Drawing.Size(13, 13) },
            { "bzs", new global::System.Drawing.Size(13, 13) },
            { "bzt", new global::System.Drawing.Size(13, 13) },
            { "bzu", new global::System.Drawing.Size(13, 13) },
            { "bzv", new global::System.Drawing.Size(13, 13) },
            { "bzw", new global::System.Drawing.Size(9, 9) },
            { "bzx", new global::System.Drawing.Size(9, 9) },
            { "bzy", new global::System.Drawing.Size(13, 13) },
            { "bzz", new global::System.Drawing.Size(13, 13) },
            { "caa", new global::System.Drawing.Size(13, 13) },
            { "cab", new global::System.Drawing.Size(13, 13) },
            { "cac", new global::System.Drawing.Size(9, 5) },
            { "cad", new global::System.Drawing.Size(9, 5) },
            { "cae", new global::System.Drawing.Size(7, 4) },
        };
        
        /// <summary>
        /// Passes the base name and assembly straight to ResourceManager and keeps no state of its
        /// own.
        /// </summary>
        internal PlaceholderResourceManager(string baseName, global::System.Reflection.Assembly assembly) : base(baseName, assembly) {
        }
        
        /// <summary>
        /// A real resource is always returned first. A null result or a
        /// MissingManifestResourceException falls through to a placeholder, while any other
        /// exception, such as ArgumentNullException for a null name, propagates. The fallback
        /// applies to every object lookup through this manager, so any missing name yields a
        /// Bitmap.
        /// </summary>
        public override object GetObject(string name, global::System.Globalization.CultureInfo culture) {
            try {
                object obj = base.GetObject(name, culture);
                // Null from the base means the resource set was found but has no entry under that
                // name.
                if (obj != null) {
                    return obj;
                }
            }
            catch (global::System.Resources.MissingManifestResourceException) {
            }
            global::System.Drawing.Size size;
            // Names missing from sizes get 16 x 16; TryGetValue leaves size at its default before
            // that assignment, so the assignment is what gives the fallback its dimensions.
            if (!sizes.TryGetValue(name, out size)) {
                size = new global::System.Drawing.Size(16, 16);
            }
            // Each call makes a fresh 32-bit ARGB bitmap, so every placeholder has an alpha
            // channel and is a separate object that a caller may draw on or dispose without
            // affecting other callers.
            return new global::System.Drawing.Bitmap(size.Width, size.Height, global::System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        }
    }
}
