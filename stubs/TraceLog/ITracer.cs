// Stand-in for the maker's TraceLog library, which can't be had: only the priorities that SysLog takes as nType.
namespace TraceLog
{
    public interface ITracer
    {
        /// <summary>
        /// Plain ints, as SysLog takes them. WARN is 3, the type the other panels pass for the same errors.
        /// </summary>
        public static class Priority
        {
            public const int WARN = 3;
            public const int DEBUG = 5;
        }
    }
}
