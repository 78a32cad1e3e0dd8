namespace CloudStorageService
{
    /// <summary>
    /// Holds the platform services that the client library reads; DesktopExtension.Install() fills them.
    /// </summary>
    public static class ExternalManager
    {
        public static ICryptographicExternal ExternalCryptographic { get; set; }

        public static IThreadExternal ExternalThread { get; set; }

        public static ISerializerExternal ExternalSerializer { get; set; }
    }
}
