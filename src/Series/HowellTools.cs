namespace SolriLix.Series
{
    using System.Xml.Xsl;

    /// <summary>
    /// The Howell character records and the stylesheet that turns them into HTML, shared by the
    /// lookup pane and the series lists.
    /// </summary>
    public static class HowellTools
    {
        /// <summary>
        /// One XML record a character, read by its offset from U+3400: a c element whose w is the
        /// character, with a p child (p="n") for each phonosemantic series and an s child (s="n")
        /// for each semantic series.
        /// </summary>
        public static IRHowell ReaderChars;

        /// <summary>
        /// Shared/Html/howell.xsl: turns a root of c elements into the characters' HTML.
        /// </summary>
        public static XslCompiledTransform CompiledTransform;

        /// <summary>
        /// Opens the character records in the data folder (shared\h.dat with its index i.dat) and
        /// compiles the stylesheet of the program's folder.
        /// </summary>
        public static void Startup()
        {
            ReaderChars = IRHowell.Create(App.GetDirData() + @"\shared", "h", "i", false);

            XslCompiledTransform transform = new XslCompiledTransform();
            transform.Load(System.Environment.CurrentDirectory + "/Shared/Html/howell.xsl");
            CompiledTransform = transform;
        }
    }
}
