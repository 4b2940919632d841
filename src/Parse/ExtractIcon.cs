/*
 * Turns file paths into WPF image sources through the shell's SHGetFileInfo, and caches one image
 * per file extension in a static dictionary so later requests for that extension skip the native
 * call. GetFileIcon fills the cache; GetFileIconByType only reads it, so a type is found there
 * only after a file with that extension has been converted. Startup must run before GetFileIcon's
 * fallback, which copies the file into the icons folder that Startup creates under the application
 * data path. Folder and root-folder images come from packaged PNGs, each loaded once and then kept
 * in a static field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;

namespace SolriLix.Parse {
    class ExtractIcon {

        /// <summary>
        /// Loaded on the first GetFolderIcon or GetRootFolderIcon call and reused afterwards.
        /// </summary>
        private static ImageSource m_folderIcon   = null;
        private static ImageSource m_rootFolderIcon = null;
        /// <summary>
        /// Keys are the values returned by Path.GetExtension, dot included, such as ".txt". Only
        /// non-empty extensions whose icon was converted are stored, so not-found images are never
        /// cached.
        /// </summary>
        private static Dictionary<string, ImageSource> m_dictIcons = new Dictionary<string, ImageSource>();
        /// <summary>
        /// Layout matching the native structure that SHGetFileInfo fills; its size is passed as
        /// cbFileInfo, and hIcon stays zero when no icon was produced.
        /// </summary>
        public struct SHFILEINFO {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string szTypeName;
        }

        [DllImport("Shell32.dll")]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, uint uFlags);

        [DllImport("User32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        private const uint SHGFI_ICON = 0x000000100;     // get icon
        private const uint SHGFI_SMALLICON = 0x000000001; // get small icon
        private const uint SHGFI_LARGEICON = 0x000000000; // get large icon
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        private const uint SHGFI_OPENICON = 0x000000002;// get open icon

        #region Récupérer une icône à partir du nom d'un fichier
        public static void Startup () {
            Directory.CreateDirectory((Application.Current as App).AppData + @"\icons\");
        }

        public static ImageSource GetFileIcon (string path, bool isLargeIcon = false) {
            string extension = null;
            if(path != null) {
                extension = Path.GetExtension(path);
                // A hit returns the stored image for any file with that extension, whether or not
                // the file exists.
                if(m_dictIcons.ContainsKey(extension)) {
                    return m_dictIcons[extension];
                }
            }
            SHFILEINFO fileInfo = new SHFILEINFO();
            uint fileInfoFlags = SHGFI_ICON;
            if(isLargeIcon) {
                fileInfoFlags |= SHGFI_LARGEICON;
            }
            else {
                // SHGFI_ICON is 0x100, so the increment gives 0x101, the same as adding
                // SHGFI_SMALLICON. SHGFI_LARGEICON is zero, so the large branch leaves the flags
                // unchanged.
                fileInfoFlags++;
            }

            // Icône du fichier existe.
            SHGetFileInfo(path, 0, ref fileInfo, Marshal.SizeOf(fileInfo), fileInfoFlags);
            // ne fonctionne pas quand le fichier n'existe pas. On invente un fichier. 
            if(fileInfo.hIcon == IntPtr.Zero && path != null) {
                // The copy keeps the source's extension, so the shell can pick that type's icon
                // from a file under the icons folder; each copy overwrites the previous sample
                // with the same extension.
                string sTempPath = (Application.Current as App).AppData + @"\icons\sample" + Path.GetExtension(path);
                File.Copy(path, sTempPath, true);
                SHGetFileInfo(sTempPath, 0, ref fileInfo, Marshal.SizeOf(fileInfo), fileInfoFlags);
            }
            ImageSource imageSource;
            if(fileInfo.hIcon == IntPtr.Zero) {
                imageSource = new BitmapImage(new Uri(@"/Shared/Images/icons/not_found_16.png", UriKind.Relative));
            }
            else if(path == null) {
                imageSource = new BitmapImage(new Uri(@"/Shared/Images/icons/not_found_16.png", UriKind.Relative));
            }
            else {
                // The bitmap is a copy, so the native icon handle is destroyed after conversion.
                Icon icon = Icon.FromHandle(fileInfo.hIcon);
                imageSource = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                DestroyIcon(fileInfo.hIcon);
                if(extension != null && extension.Length > 0) {
                    m_dictIcons[extension] = imageSource;
                }
            }
            return imageSource;
        }

        /// <summary>
        /// An unknown or null type falls through to GetFileIcon with no path, which yields the
        /// not-found image.
        /// </summary>
        public static ImageSource GetFileIconByType (string type, bool isLargeIcon = false) {
            if(type != null && m_dictIcons.ContainsKey(type)) {
                return m_dictIcons[type];
            }
            return GetFileIcon(null, isLargeIcon);
        }

        public static ImageSource GetFolderIcon (bool isLargeIcon = false) {
            if(m_folderIcon == null) {
                m_folderIcon = new BitmapImage(new Uri(@"../../Shared/Images/icons/folder_16.png", UriKind.Relative));
            }
            return m_folderIcon;
        }

        public static ImageSource GetRootFolderIcon (bool isLargeIcon = false) {
            if(m_rootFolderIcon == null) {
                m_rootFolderIcon = new BitmapImage(new Uri(@"/Shared/Images/icons/root_folder_16.png", UriKind.Relative));
            }
            return m_rootFolderIcon;
        }
        #endregion
    }
}
