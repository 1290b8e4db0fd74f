[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class Resources2 {
    
    private static global::System.Resources.ResourceManager resourceManager;
    
    private static global::System.Globalization.CultureInfo resourceCulture;

    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (object.ReferenceEquals(resourceManager, null)) {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(ResourceStrings.GetString(-552949900), typeof(Resources2).Assembly);
            resourceManager = temp;
        }
        return resourceManager;
    }
    
    /// <summary>
    ///   Returns the culture used for all resource lookups of this class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo GetCulture() {
        return resourceCulture;
    }
    
    /// <summary>
    ///   Overrides the current thread's CurrentUICulture property for all
    ///   resource lookups using this strongly typed resource class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static void SetCulture(global::System.Globalization.CultureInfo culture) {
        resourceCulture = culture;
    }
    
    internal static global::System.Drawing.Bitmap Image01() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552949889), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image02() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552949943), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap Image03() {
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
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552949777), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static string PasteNoCellsMessage() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552949765), resourceCulture);
    }
    
    internal static string PasteTypeMismatchMessage() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552949794), resourceCulture);
    }
    
    internal static string TypesReadOnlyMessage() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552950724), resourceCulture);
    }
    
    internal static string ItemNotInTreeViewMessage() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552950768), resourceCulture);
    }
    
    internal static string AlreadyInEditModeMessage() {
        return GetResourceManager().GetString(ResourceStrings.GetString(-552950678), resourceCulture);
    }
    
    internal static string InvalidXmlMessage() {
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
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(-552944676), resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    
    internal static global::System.Drawing.Bitmap SortDescendingIcon() {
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
}
