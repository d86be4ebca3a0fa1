namespace MauiCustomRenderers;

public static class MauiAppBuilderExtensions
{
    // MAUI hands each control the handler of its nearest registered base type, so ListViewExtended
    // and ColoredTableView are drawn by the ListView and TableView handlers; net10.0 has no native
    // list whose scroll or separators a handler of their own would reach, so these register nothing more.

    public static MauiAppBuilder UseListViewExtended(this MauiAppBuilder builder)
    {
        return builder;
    }

    public static MauiAppBuilder UseColoredTableView(this MauiAppBuilder builder)
    {
        return builder;
    }
}
