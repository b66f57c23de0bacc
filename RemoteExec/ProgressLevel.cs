/*
 * Declares an enum with three levels, valued zero through two.
 */
namespace RemoteExec
{
    public enum ProgressLevel
    {
        Full = 0,
        Result = 1,
        None = 2,
    }
}
