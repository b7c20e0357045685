/*
 * Enumerates outcomes of a book version check, numbered explicitly from zero to five.
 */
namespace AtomicService.Interface
{
    public enum VersionStatus
    {
        NoChange = 0,
        MinorVersionChange = 1,
        MajorVersionUpdated = 2,
        MajorVersionUpdateFailed = 3,
        DbMajorVersionHigherThanSoftware = 4,
        UnknownError = 5
    }
}
