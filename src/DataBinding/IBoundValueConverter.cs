/*
 * Converts values both ways between data source and tree; each method reports through handled
 * whether it dealt with the value.
 */
namespace QuataVik.FlexibleTreeView.DataBinding
{
	public interface IBoundValueConverter
	{
		object ConvertToTreeviewType(object value, MemberMetadata metadata, out bool handled);

		object ConvertToDataSourceType(object value, MemberMetadata metadata, out bool handled);
	}
}
