using System;
using System.Linq;
using System.IO;

namespace SolriLix.Parse {
    class Links {

        /// <summary>
        /// Gets the relative path from absolute and base paths.
        /// </summary>
        /// <param name="pathBase">The directory path to make relative to.</param>
        /// <param name="pathAbsolute">The absolute path to convert.</param>
        public static string GetRelativePath (string pathBase, string pathAbsolute) {
            if(pathAbsolute == null || pathAbsolute.Length == 0) {
                return null;
            }
            Uri pathBaseUri = new Uri(pathBase);
            Uri pathAbsoluteUri = new Uri(pathAbsolute);
            // MakeRelativeUri resolves against the base's directory. A base of C:\a\b.txt with a
            // target of C:\a\c\d.txt gives c/d.txt, with forward slashes.
            Uri relativeUri = pathBaseUri.MakeRelativeUri(pathAbsoluteUri);
            // Undoes percent-escaping so that spaces and non-ASCII names come back as written.
            string relativePath = Uri.UnescapeDataString(relativeUri.ToString());
            return relativePath;
        }

        /// <summary>
        /// Gets the absolute path from relative and base paths.
        /// </summary>
        /// <param name="pathBase">The directory path to make relative to.</param>
        /// <param name="pathRelative">The relative path to convert.</param>
        public static string GetAbsolutePath (string pathBase, string pathRelative) {
            // An empty or null relative path gives null, not the base directory.
            if(pathRelative == null || pathRelative.Length == 0) {
                return null;
            }
            // pathBase is taken as a file path: only its directory is combined. Then GetFullPath
            // resolves ".." segments, so C:\a\b.txt with ..\c.txt gives C:\c.txt.
            string absolutePath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(pathBase), pathRelative));
            return absolutePath;
        }

        /// <summary>
        /// Tells whether an address stored in a file is an http or https address, the only kind
        /// handed to the shell.
        /// </summary>
        public static bool IsWebAddress (string url) {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

    }
}
