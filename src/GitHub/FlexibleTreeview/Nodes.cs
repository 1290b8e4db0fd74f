namespace QuataVik.FlexibleTreeView
{
}
