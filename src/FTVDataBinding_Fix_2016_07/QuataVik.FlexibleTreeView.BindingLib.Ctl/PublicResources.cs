/*
 * Two-way value conversion contract between tree view and data source types, each call reporting
 * whether it handled the value.
 */
namespace QuataVik.FlexibleTreeView.Data
{
    public interface IBoundValueConverter
    {
        object ConvertToTreeviewType(object pValue, MemberMetadata pMetadata, out bool pHandled);
        object ConvertToDataSourceType(object pValue, MemberMetadata pMetadata, out bool pHandled);
    }
}
