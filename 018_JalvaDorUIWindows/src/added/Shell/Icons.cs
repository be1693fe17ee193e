// Missing from the first commit: 018's images (Icons), whose art is lost. Every image is the same blank placeholder,
// a 16x16 transparent PNG, in the form the callers hand on to IImageSourceFactory (the bytes of an image file).
internal static class Icons
{
    static readonly byte[] Placeholder = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52, 0x00, 0x00, 0x00, 0x10, 0x00, 0x00, 0x00, 0x10, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0xF3, 0xFF, 0x61, 0x00, 0x00, 0x00, 0x12, 0x49, 0x44, 0x41, 0x54, 0x78, 0xDA, 0x63, 0x60, 0x18, 0x05, 0xA3, 0x60, 0x14, 0x8C, 0x02, 0x08, 0x00, 0x00, 0x04, 0x10, 0x00, 0x01, 0xAF, 0x45, 0x88, 0x2C, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 };

    static byte[] Blank() => (byte[])Placeholder.Clone();

    public static byte[] FolderImage => Blank();
    public static byte[] SDSIcon16x16 => Blank();

    public static byte[] CreateFolder() => Blank();
    public static byte[] Delete() => Blank();
    public static byte[] Download() => Blank();
    public static byte[] Rename() => Blank();
    public static byte[] UploadFile() => Blank();
    public static byte[] UploadFolder() => Blank();
    public static byte[] DualPanelMode() => Blank();
    public static byte[] SinglePanelMode() => Blank();
    public static byte[] IconViewMode() => Blank();
    public static byte[] ListViewMode() => Blank();
    public static byte[] GetClassicFileSystemImage() => Blank();
    public static byte[] GetModernFileSystemImage() => Blank();
    public static byte[] GetParentFolderImage() => Blank();
    public static byte[] GetSearchIcon() => Blank();
}
