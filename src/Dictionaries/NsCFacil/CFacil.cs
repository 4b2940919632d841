using Microsoft.Win32;
using SolriLix.Contracts;
using SolriLix.Dictionaries;
using SolriLix.Dictionaries.NsCEDICT;
using SolriLix.Search;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;


namespace SolriLix.Dictionaries.NsCFacil
{
    /// <summary>
    /// Dictionary plugin over flat files in m_dirData. Call Open first, then SetSpeed with
    /// ParseAndLookup before any lookup, because the readers and the exclusion table are created
    /// only there.
    /// </summary>
    class CFacil : BaseDict, ITestDictionary, IChineseDictionary, INotifyPropertyChanged, IChineseDictionaryPlugin
    {
        public CFacil()
        {
            m_xslName = "SharedNot/Dictionaries/NsCFacil/CFacil.xsl";
        }
        private App App = Application.Current as App;
        /// <summary>
        /// Open rejects data whose infos.dat date is earlier than this. A missing date line leaves
        /// m_date at DateTime.MinValue, so that data is rejected too.
        /// </summary>
        private readonly DateTime m_dateCompatibility = new DateTime(2020, 05, 01);	// dernière compatibilité à cette date
        private static VersionTypes m_versionType;
        private string m_tags;

        // ==============================================
        //		Partie obligatoire pour l'initialisation
        // ==============================================
        // Retourne l'ID du dictionnaire ("usd","euhou",...)


        public string ID
        {
            get { return "cfacil"; }
        }

        // Ouvre le dictionnaire et initalise les variables publiques bNoSpace et bDefaut
        public bool Open()
        {
            // GetDirData depends on App.VersionType, and GetDictInfos below needs m_dirData, so
            // these two run first.
            m_versionType = GetVersionType();
            m_dirData = GetDirData();

            // Les infos d'ouverture du dictionnaire sont dans le premier bloc
            //
            GetDictInfos();

            // Date comes from infos.dat, so this check must follow GetDictInfos. Returning false
            // here leaves the hash parameters below at zero, so no lookup may run after a failed
            // Open.
            if (this.Date < m_dateCompatibility)              // date antérieure à la dernière compatibilité
            {
                this.App.AddNotification("CFacil", "La version de CFacil est périmée.", "https://www.dictionary-updates.example/windows/fr/cfacil.php", "Veuillez installer la dernière version.");
                return false;
            }

            InitHashExclusion();
            m_tags = GetTags();
            return (true);
        }

        //
        // Récupère le répertoire des données du dictionnaire aussi bien pour la version d'installation
        // que pour la version de développement.
        //
        private static string GetDirData()
        {
            switch (App.VersionType)
            {
                case VersionTypes.Debug:
                case VersionTypes.Release:
                    // Debug and Release read data from the user's Documents folder. Install
                    // reads from the common application data folder, under the install folder
                    // name.
                    return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + Properties.Settings.Default.DirCFacilDebug;
                case VersionTypes.Install:
                default:
                    return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + Properties.Settings.Default.DirSolriLixInstall + "\\cfacil";
            }
        }

        /// <summary>
        /// Returns Install unless the publisher's registry marker is present. When it is present,
        /// returns Install only when running from the registered SolriLix InstallDir, otherwise
        /// Release. Debug is never returned here.
        /// </summary>
        private static VersionTypes GetVersionType()
        {
            bool appAvailable = false;
            const string appPublisher = "Pelvifen Panda";

            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\" + appPublisher);
            if (rk != null)
            {
                object o = rk.GetValue("pvu52ks");
                rk.Close();
                if (o != null && (int)o == 706909)
                    appAvailable = true;
            }

            // Si CFacil n'est pas installé, il n'y a que la version release possible
            if (appAvailable == false)
                return VersionTypes.Install;

            // Vérifie si l'on est en train de faire un Debug en installation release
            // Il existe alors une autre façon de vérifier beaucoup plus simple
            string dirApp = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string dirReg = null;
            rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\SolriLix\SolriLix");
            if (rk != null)
            {
                dirReg = rk.GetValue("InstallDir") as string;
                rk.Close();
            }
            if (dirApp == dirReg)
            {
                return VersionTypes.Install;
            }
            return VersionTypes.Release;
        }

        // ==============================================
        //		Partie propre au dictionnaire
        // ==============================================

        // Retourne le nom du dictionnaire auquel est rattaché le type

        public virtual string Name
        {
            get { return "CFacil"; }
        }


        public virtual string ShortName
        {
            get { return "fa"; }
        }


        // Retourne l'éditeur du dictionnaire
        public string Publisher
        {
            get { return "Pelvifen Panda"; }
        }


        // Cette description sera présentée en premier à l'utilisateur pour la sélection d'un dictionnaire
        public virtual string Description
        {
            get { return "Dictionnaire junior chinois-français HSK1, HSK2"; }
        }


        // Retourne le numéro de version sous la forme 2007.09.15
        public string Version
        {
            get { return null; }
        }


        // Retourn un commentaire sur les données inluses dans le dictionnaire (version, nombre d'entrées, ...)
        public string VersionData
        {
            get { return null; }
        }


        // Retourne un statut pour le dictionnaire (Beta ou null)
        public string Status
        {
            get { return null; }
        }


        // Retourne l'URL pour les crédits du dictionnaire
        public string UrlCredits
        {
            get { return "https://www.dictionary-updates.example/windows/fr/cfacil.php"; }
        }


        // Retourne l'URL pour les mises à jour du dictionnaire
        public string UrlUpdates
        {
            get { return "https://www.dictionary-updates.example/windows/fr/cfacil.php"; }
        }


        // Retourne l'URL pour visiter le site web de l'éditeur du dictionnaire
        public string UrlPublisher
        {
            get { return "https://www.dictionary-updates.example/windows/fr/cfacil.php"; }
        }


        // Retourne l'URL du support technique
        public string UrlSupport
        {
            get { return null; }
        }



        // Retourne les crédits du dictionnaire
        public string GetCredits()
        {
            return XamlWriter.Save(new Credits());
        }


        // Retourne le chemin du logo de l'éditeur du dictionnaire
        public string Logo
        {
            get { return @"images/breizhpanda.png"; }
        }



        // Retourne le tag pour identifier le dictionnaire
        public string Tags
        {
            get { return m_tags; }
        }
        private static string GetTags()
        {
            return null;
        }


        // Retourne le libellé du sous-menu précisant les champs où sont rangés les Tags
        public string LabelTags
        {
            get { return null; }
        }

        // Retourne les listes personnalisées (fichier aplati)
        private static string GetCustomLists()
        {
            using (StreamReader sr = new StreamReader(Application.GetResourceStream(new Uri("SharedNot/Dictionaries/NsCFacil/CustomLists.txt", UriKind.Relative)).Stream))
            {
                return sr.ReadToEnd();
            }
        }

        // Retourne les libellés de liste personnalisées
        public string LabelListItems
        {
            get { return null; }
        }


        // Retourne les sous items d'une liste personnalisées
        public string GetSubItems(string tag)
        {
            switch (tag)
            {
                case "nom":
                    using (StreamReader sr = new StreamReader(Application.GetResourceStream(new Uri("Dictionaries/NsCFacil/Surnames.txt", UriKind.Relative)).Stream))
                    {
                        return sr.ReadToEnd();
                    }
            }
            return null;
        }


        public string GetTraditionalWord(int id, string w)
        {

            // id is 1-based. w is used only to find the stroke picture.
            string xml = m_irMeaningT.Read(id - 1);

            xml = EnhanceXml(xml, w);

            return GetHtml(xml);
        }
        public string GetSimplifiedWord(int id, string w)
        {

            string xml = m_irMeaningS.Read(id - 1);

            xml = EnhanceXml(xml, w);

            return GetHtml(xml);
        }

        private string EnhanceXml(string xml, string w) //ajoute le fichier strokes
        {
            // Paths are completed before the STR element is added, because CompletePaths would
            // otherwise prefix its already absolute src a second time.
            xml = CompletePaths(xml);


            // Compléter le chemin d'accès pour les strokes
            string path = GetPathStrokes(w) + ".";
            // One STR element is appended for each extension whose file exists.
            string[] fileExtensions = { "jpg", "jpeg", "png" };
            for (int i = 0; i < fileExtensions.Length; i++)
            {
                string strokesFileName = path + fileExtensions[i];
                if (File.Exists(m_dirData + "\\strokes\\" + strokesFileName))
                {
                    XmlDocument xd = new XmlDocument();
                    xd.LoadXml(xml);

                    // Lien strokes
                    XmlElement eStroke = xd.CreateElement("STR");
                    XmlAttribute aSrc = xd.CreateAttribute("src");
                    aSrc.Value = m_dirData + "\\strokes\\" + strokesFileName;
                    eStroke.Attributes.Append(aSrc);

                    xd.DocumentElement.AppendChild(eStroke);
                    xml = xd.OuterXml;
                }
            }
            return xml;
        }


        // Sortir le premier strokes correspondant à la lettre
        private static string GetPathStrokes(string w)
        {
            if (w == null || w.Length != 1)
                return null;

            int code = w[0];
            // The folder is the code's high byte and the file is the full code in hex; for
            // example, 0x4E2D gives "4E/4E2D".
            return String.Format(@"{1:X}/{0:X}", code, code / 256);
        }


        // Modifie le chemin des images pour pointer sur le répertoire images
        public string CompleteImages(string xml)
        {
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(xml);

            // Compléter le chemin des images et des strokes
            string[] tns = new string[] { "img", "STR" };
            for (int i = 0; i < tns.Length; i++)
            {
                // Every img and STR element must carry src, or this throws. Only the data folder
                // is prefixed, without the subfolder that CompletePaths adds, and running either
                // method twice doubles the prefix.
                foreach (XmlElement eImage in xd.GetElementsByTagName(tns[i]))
                    eImage.Attributes["src"].Value = m_dirData + "\\" + eImage.Attributes["src"].Value;
            }
            return xd.OuterXml;
        }


        private void CreateReaders()
        {
            m_irMeaningT = IndexedReader.Create(m_dirData, @"meaning_t", false);
            m_irMeaningS = IndexedReader.Create(m_dirData, @"meaning_s", false);
        }

        private BlockCollection ToSection(string xml)
        {
            StringBuilder sbHtml;
            using (XmlReader xslReader = XmlReader.Create(Application.GetResourceStream(new Uri("SharedNot/Dictionaries/NsCFacil/CFacil.xsl", UriKind.Relative)).Stream))

            {

                XslCompiledTransform xslTransform = new XslCompiledTransform();

                xslTransform.Load(xslReader);


                sbHtml = new StringBuilder();

                XPathDocument doc = new XPathDocument(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(xml))));

                XmlWriter xmlWriter = XmlWriter.Create(sbHtml, xslTransform.OutputSettings);

                xslTransform.Transform(doc, xmlWriter);

            }

            // The stylesheet output must be a XAML FlowDocument. Anything else makes the cast
            // null, and reading Blocks then throws.
            return ((XamlReader.Parse(sbHtml.ToString()) as FlowDocument).Blocks);
        }

        public bool IsPureTraditionalLookup { get { return false; } }

        //
        // Informe publiquement sur la présence du fichier index.dat de cfacil
        //
        public static bool IsInstalled()
        {
            return File.Exists(GetDirData() + "\\index.dat");
        }

        #region Vérification des versions

        public async Task CheckVersionAsync()
        {
            try
            {
                // The User-Agent carries the data date, the language setting, the last four hex
                // digits of the C: volume serial (empty if WMI fails) and the OS version.
                string vData = Date.ToString(@"yyyy.MM.dd");
                string vCur = Properties.Settings.Default.Lang;
                string vDrv = ""; //volume id of C
                try
                {
                    const string DeviceDrive = "C";
                    ManagementObject _diskVolume = new ManagementObject("win32_logicaldisk.deviceid=\"" + DeviceDrive + ":\"");
                    _diskVolume.Get();
                    string volumeSerial = _diskVolume["VolumeSerialNumber"].ToString();
                    vDrv = volumeSerial.Substring(volumeSerial.Length - 4).ToLower();
                }
                catch
                {
                }


                Version vClient = Environment.OSVersion.Version;
                string userAgent = @"CFacil/" + vData + " (" + vCur + ", c:" + vDrv + ", w:" + vClient + ")";

                string url = GetUrlVersion();

                string response;
                using (HttpClient webClient = new HttpClient() { DefaultRequestHeaders = { { "User-Agent", userAgent } } })
                    response = await webClient.GetStringAsync(url);

                XmlDocument xd = new XmlDocument();
                // No external DTD or entity named in the response is fetched.
                xd.XmlResolver = null;
                xd.LoadXml(response);

                // Reads the date of the first version element with the invariant culture. A
                // missing element or attribute throws and is swallowed below, so no notice
                // appears.
                DateTime dVers = DateTime.Parse(((xd.GetElementsByTagName("version")[0] as XmlElement).Attributes["date"].InnerText), CultureInfo.InvariantCulture);
                // Only a strictly newer server date triggers a notification.
                if (dVers > this.Date)
                {
                    Version vVers = new Version(dVers.Year, dVers.Month, dVers.Day);
                    this.App.AddNotification("CFacil", String.Format(this.App.FindResource("s_Version_Available") as string, this.App.FormatVersion(vVers)), GetUrlUpdates(), null);
                }
            }
            catch { }
        }

        private string GetUrlVersion()
        {
            string urlTest = @"http://localhost/solrilix/windows/version_cfacil.php";
            string urlReal = @"https://www.dictionary-updates.example/windows/version_cfacil.php";

            return GetUrl(urlTest, urlReal);
        }

        private string GetUrlUpdates()
        {
            string urlTest = @"http://localhost/solrilix/windows/fr/cfacil.php";
            string urlReal = @"https://www.dictionary-updates.example/windows/fr/cfacil.php";

            return GetUrl(urlTest, urlReal);
        }

        private string GetUrl(string urlTest, string urlReal)
        {
            // Debug and Release always use the local test server. An install uses it only when
            // the registry marker is set and the program runs outside the registered InstallDir.
            switch (App.VersionType)
            {
                case VersionTypes.Debug:
                case VersionTypes.Release:
                    return urlTest;
                case VersionTypes.Install:
                    break;
            }

            // Ici, nous sommes en installation, et soit l'installation est une demo, soit c'est un debug, dans les deux cas,
            // il faut tenter de ne pas accéder aux vraies données
            bool available = false;
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\SolriLix");
            if (rk != null)
            {
                object o = rk.GetValue("hc465eb");
                rk.Close();
                if (o != null && (int)o == 929206)
                    available = true;
            }

            // Si CFacil n'est pas installé, il n'y a que la version release possible
            if (available == false)
                return urlReal;

            // Vérifie si l'on est en train de faire un Debug en installation release
            // Il existe alors une autre façon de vérifier beaucoup plus simple
            string dirApp = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string dirReg = null;

            rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\SolriLix\SolriLix");
            if (rk != null)
            {
                dirReg = rk.GetValue("InstallDir") as string;
                rk.Close();
            }

            return dirApp != dirReg ? urlTest : urlReal;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String propertyName)
        {
            // Copied first so that an unsubscription between the test and the call cannot leave it
            // null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
