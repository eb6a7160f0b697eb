/*
 * SDK log levels run from Verbose 1 to Assert 6, and no member has zero.
 */
namespace com.adjust.sdk
{
    public enum AdjustLogLevel
    {
        Verbose = 1,
        Debug,
        Info,
        Warn,
        Error,
        Assert
    }
}
