using System.IO;

namespace RespondDll
{
    /// <summary>
    /// The sounds built into this library.
    /// </summary>
    internal class Resource1
    {
        /// <summary>
        /// The start sound, played when responding opens.
        /// </summary>
        internal static Stream 开始
        {
            get { return typeof(Resource1).Assembly.GetManifestResourceStream("RespondDll.开始.wav"); }
        }
    }
}
