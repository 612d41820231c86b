// Stand-in for MaterialDesignThemes.Wpf.PackIconKind (MaterialDesignThemes is not served by
// NuGet here): the icon names that TordaZa's views and code use.
namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind
    {
        AccountMultiple,
        Alert,
        AlertCircle,
        ArrowLeft,
        ArrowRight,
        Calendar,
        CheckCircle,
        ChevronLeft,
        ChevronRight,
        Close,
        ContentCopy,
        Database,
        DotsHorizontal,
        Eye,
        EyeOff,
        FileDetails,
        FileOutline,
        Folder,
        FolderInformationOutline,
        FolderMove,
        FolderOpen,
        Home,
        InformationOutline,
        Magnify,
        MenuDown,
        MenuUp,
        PageFirst,
        PageLast,
        Refresh
    }
}
