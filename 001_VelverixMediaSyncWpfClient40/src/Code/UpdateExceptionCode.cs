/*
 * Reason codes that tell update failures apart, such as CONNECTION and TIME_BACKWARDS.
 */
namespace Velverix.MediaSync.WpfClient40.Code
{
    enum UpdateExceptionCode
    {
        CONNECTION,
        AUTHORIZATION,
        NOT_ACTIVE,
        NO_CREDENTIALS,
        TIME_BACKWARDS
    }
}
