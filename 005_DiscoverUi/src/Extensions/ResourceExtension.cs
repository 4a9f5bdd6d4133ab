using System;
using System.IO;
using System.Windows;

namespace Discover.Ui.Extensions
{
    public static class ResourceExtension
    {
        /// <summary>
        /// The bytes of a resource built into the program, by its path (e.g. "/Images/NoImage.png").
        /// </summary>
        public static byte[] ExtractResource(string path)
        {
            using (var stream = Application.GetResourceStream(new Uri(path, UriKind.Relative)).Stream)
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
