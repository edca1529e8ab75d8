// Stand-in for the FDT frame application (the host of the DTMs), run as a console program.
namespace FdtFrame
{
    /// <summary>
    /// Entry point of the frame stand-in.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Placeholder for the frame's command loop (load a DTM, connect, upload, download, ...),
        /// which a later step writes.
        /// </summary>
        /// <param name="args">The command line.</param>
        public static void Main(string[] args)
        {
        }
    }
}
