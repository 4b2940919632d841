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
    class CFacil : ITestDictionary, IChineseDictionary, INotifyPropertyChanged, IChineseDictionaryPlugin
    {
        public CFacil()
        {
        }
        private App App = Application.Current as App;
        /// <summary>
        /// Open rejects data whose infos.dat date is earlier than this. A missing date line leaves
        /// m_date at DateTime.MinValue, so that data is rejected too.
        /// </summary>
        private readonly DateTime m_dateCompatibility = new DateTime(2020, 05, 01);	// dernière compatibilité à cette date
        protected string m_xslName = "SharedNot/Dictionaries/NsCFacil/CFacil.xsl";
        private StreamReader m_srHsk = null;
        public Speeds m_speed = Speeds.None;			// indique la vitesse actuelle
        private IndexedReader m_irIndex = null;
        private IndexedReader m_irWic = null;
        private IndexedReader m_irWid = null;
        private IndexedReader m_irWie = null;
        private IndexedReader m_irMeaningT = null;
        private IndexedReader m_irMeaningS = null;
        /// <summary>
        /// One bit per exclusion hash, least significant bit first in each byte. Hash h sits in
        /// byte h / 8, so with 23 bits the file must hold at least 2^23 / 8 = 1048576 bytes.
        /// </summary>
        private byte[] m_Excl = null;			// index d'exclusion de la table d'adressage
        private int m_nBits;							// 2 puissance nBits = nombre de hachages
        private int m_uMask;
        private int m_nPHExclSize;      //2 puissance m_nBits
        private static VersionTypes m_versionType;
        private static string m_dirData;
        private DateTime m_date;
        private int m_numEntries;
        private string m_tags;
        private StreamReader m_readerIndex;
        private int m_idEntry;
        protected IndexedReader m_irExtrasS;
        protected IndexedReader m_irExtrasT;

        /// <summary>
        /// The file name is whs, then the level, then _t for traditional. For example, level 2
        /// traditional opens whs2_t.dat, which stays open until CloseHsk.
        /// </summary>
        public void OpenHsk(int level, bool isTraditional)
        {
            m_srHsk = new StreamReader(m_dirData + "\\whs" + level + (isTraditional ? "_t" : "") + ".dat");
        }

        /// <summary>
        /// Returns the next line that is neither empty nor starts with '#', or null at end of file.
        /// OpenHsk must have been called first.
        /// </summary>
        public String ReadHsk()
        {
            string rl;
            do
            {
                rl = m_srHsk.ReadLine();
                if (rl == null)
                    return null;
            }
            while (rl.Length == 0 || rl[0] == '#');
            return (rl);
        }

        public void CloseHsk()
        {
            m_srHsk.Close();
        }

        /// <summary>
        /// Keeps the text before the first tab of every line, so every line must contain a tab or
        /// Substring throws. Duplicates collapse in the set.
        /// </summary>
        public HashSet<string> GetListHsk(int level, bool isTraditional)
        {
            var list = new HashSet<string>();
            using (var sr = new StreamReader(m_dirData + "\\whs" + level + (isTraditional ? "_t" : "") + ".dat"))
            {
                string rl;
                while ((rl = sr.ReadLine()) != null)
                {
                    int cPos = rl.IndexOf('\t');
                    rl = rl.Substring(0, cPos);
                    list.Add(rl);
                }
            }
            return list;
        }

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

            // Paramètres pour la gestion du linkage automatique
            //
            m_nBits = 23;			// 2 puissance nBits = nombre de hachages
            // With 23 bits, the mask is int.MaxValue >> 8 = 0x7FFFFF (8388607) and the table size
            // is 2 << 22 = 8388608 hashes.
            m_uMask = int.MaxValue >> (31 - m_nBits);
            m_nPHExclSize = 2 << (m_nBits - 1);
            m_tags = GetTags();
            return (true);
        }

        public void SetSpeed(Speeds speed, string mode)
        {

            // Only the Drive bits are compared. Only a ParseAndLookup request opens anything, the
            // files are opened once from None, and m_speed only ever rises.
            Speeds sNv = speed & Speeds.Drive;
            Speeds sAc = m_speed & Speeds.Drive;

            if (sNv == Speeds.ParseAndLookup)
            {
                //
                // Demande de niveau ParseAndLookup
                //
                switch (sAc)
                {
                    case Speeds.None:		// ouvrir s'il n'y avait rien d'initialisé
                        // File variants are chosen by App.ModeVariants when opened. A later change
                        // of mode does not reopen them.
                        m_irIndex = IndexedReader.Create(m_dirData, "index", true);
                        m_irWid = IndexedReader.Create(m_dirData, "wid_" + App.ModeVariants, true);
                        m_irWic = IndexedReader.Create(m_dirData, "wic_" + App.ModeVariants, true);
                        m_irWie = IndexedReader.Create(m_dirData, "wie_" + App.ModeVariants, true);
                        break;

                    case Speeds.ParseAndLookup:	// nothing to do, déjà tout fait
                        break;
                }

                //
                // Demande de niveau lookup définitif
                //
                switch (sAc)
                {
                    case Speeds.None:
                        m_irMeaningT = IndexedReader.Create(m_dirData, "meaning_t", false);
                        m_irMeaningS = IndexedReader.Create(m_dirData, "meaning_s", false);
                        m_irExtrasT = IndexedReader.Create(m_dirData, "xt", false);
                        m_irExtrasS = IndexedReader.Create(m_dirData, "xs", false);

                        // Exclusion table used by GetIdEntriesAll when fast is set.
                        m_Excl = File.ReadAllBytes(m_dirData + "\\xcl_" + App.ModeVariants + ".dat");
                        break;

                    case Speeds.ParseAndLookup:				// Plus rapide que ça
                        break;
                }
                if (sNv > sAc)
                    m_speed = sNv;
            }

        }

        public Speeds GetSpeed()
        {
            return m_speed;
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

        // Retroune la date du dictionnaire
        public virtual DateTime Date
        {
            get { return m_date; }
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


        // Retourne le nombre d'entrées dans le dictionnaire
        public int NumEntries
        {
            get { return m_numEntries; }
        }


        // Retourne les crédits du dictionnaire
        public string GetCredits()
        {
            return XamlWriter.Save(new NsCEDICT.Credits());
        }


        // Retourne le chemin du logo de l'éditeur du dictionnaire
        public string Logo
        {
            get { return @"images/breizhpanda.png"; }
        }


        // Lit les informations du dictionnaire (nombre d'entrées, date)
        private void GetDictInfos()
        {
            using (StreamReader sr = new StreamReader(m_dirData + "\\infos.dat"))
            {

                string lg;
                while ((lg = sr.ReadLine()) != null)
                {
                    // Lines are key=value. Blank lines, '#' lines and lines without '=' are
                    // skipped, keys are case-insensitive, and unknown keys are ignored.
                    if (string.IsNullOrEmpty(lg)) continue;
                    if (lg[0] == '#') continue;

                    int iEq = lg.IndexOf('=');
                    if (iEq < 0) continue;

                    string sKey = lg.Substring(0, iEq).Trim();
                    string sVal = lg.Substring(iEq + 1).Trim();

                    switch (sKey.ToLower())
                    {
                        case "entries":
                            // int.Parse and DateTime.Parse use the current culture and throw on a
                            // malformed value, so Open ends in an exception.
                            m_numEntries = int.Parse(sVal);
                            break;

                        case "date":
                            m_date = DateTime.Parse(sVal);
                            break;
                    }
                }
            }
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


        // ==============================================
        //		Partie obligatoire de la recherche
        // ==============================================
        // Ouvre l'index du dictionnaire

        public void OpenIndex()
        {
            // m_idEntry is the 1-based number of the last line read. GetIndexEntry and the meaning
            // readers take it minus one.
            m_idEntry = 0;
            m_readerIndex = new StreamReader(m_dirData + @"/index.dat");
        }


        // Ferme l'index du dictionnaire

        public void CloseIndex()
        {
            m_readerIndex.Close();
        }


        // Lit l'index jusqu'à la prochaine entrée correspondant à "needle" selon "options"
        // (en chinois ou en français, débute par, contient, termine par, exact).
        // Retourne l'identifiant de l'entrée trouvée, ou 0 en fin d'index.
        //
        public int ReadIndex(string needle, string sSearch, Searches options)
        {
            // Scans forward from the current position, so successive calls return successive
            // matches. 0 means the end of index.dat was reached.
            while (true)
            {
                string rlIndex;
                rlIndex = m_readerIndex.ReadLine();
                if (rlIndex == null)
                    return 0;

                m_idEntry++;


                // Aller chercher le mot qui sert de référence

                int idBefore;
                int idAfter;
                string sSimplified;
                string sTraditional;

                if ((options & Searches.ByChinese) == Searches.ByChinese)
                {
                    // Recherche en chinois exclusivemnt
                    //
                    idBefore = 0;
                    idAfter = rlIndex.IndexOf('\t');
                    // Columns 0 and 1 are simplified and traditional. A line without two tabs
                    // makes Substring throw.
                    sSimplified = rlIndex.Substring(idBefore, idAfter - idBefore);

                    idBefore = idAfter + 1;
                    idAfter = rlIndex.IndexOf('\t', idBefore);
                    sTraditional = rlIndex.Substring(idBefore, idAfter - idBefore);


                    // En traditionel, on peut lancer la recherche dès le départ.
                    // En simplifié, on doit vérifier d'abord la version traditionelle, puis la version simplifiée
                    //
                    if (sTraditional.Length >= needle.Length && IsMatch(needle, options, sTraditional))
                        return m_idEntry;

                    if (sSimplified.Length < needle.Length)
                        continue;

                    if (!IsMatch(needle, options, sSimplified))
                        continue;

                    return m_idEntry;
                }
                else
                {
                    // Recherche en français exclusivemnt
                    //
                    int pos = rlIndex.IndexOf("/A", StringComparison.Ordinal);
                    int iTab = rlIndex.IndexOf('\t', pos);
                    pos += 2;
                    string s;
                    if (iTab >= 0)
                        s = rlIndex.Substring(pos, iTab - pos);
                    else
                        s = rlIndex.Substring(pos);

                    if (s.Length >= needle.Length)
                    {
                        if (IsMatch(needle, options, s))
                            break;
                    }
                }
            }

            return (m_idEntry);
        }

        /// <summary>
        /// Uses ordinal comparison. Start and End require text.Length &gt;= needle.Length, which
        /// every caller checks first. An unknown method never matches.
        /// </summary>
        private bool IsMatch(string needle, Searches options, string text)
        {
            switch (options & Searches.Method)
            {
                case Searches.Anywhere:
                    if (text.IndexOf(needle, StringComparison.Ordinal) < 0)
                        return false;
                    break;

                case Searches.Exact:
                    if (text != needle)
                        return false;
                    break;

                case Searches.Start:
                    if (text.Substring(0, needle.Length) != needle)
                        return false;
                    break;

                case Searches.End:
                    if (text.Substring(text.Length - needle.Length) != needle)
                        return false;
                    break;

                default:
                    return false;
            }
            return true;
        }

        // ==============================================
        //		Partie obligatoire de l'affichage
        // ==============================================

        // Pour un identifiant donné, met à jour les infos d'index :
        // - sTraditional ou sSimplified selon la langue
        // - prononciation
        // - significations

        public bool GetIndexEntry(int idEntry, IIndexEntry e)
        {
            // Records are 0-based, while entry ids are 1-based.
            String rIndex = this.m_irIndex.Read(idEntry - 1);
            if (rIndex == null)
                return false;

            int iBegin;
            int iPos = rIndex.IndexOf('\t');

            // The first column is skipped. Every field read here must end with a tab, the last one
            // included, or IndexOf returns -1 and Substring throws.
            iBegin = iPos + 1;                    // simplifié
            iPos = rIndex.IndexOf('\t', iBegin);
            e.Simplified = rIndex.Substring(iBegin, iPos - iBegin);

            iBegin = iPos + 1;                    // traditionnel
            iPos = rIndex.IndexOf('\t', iBegin);
            e.Traditional = rIndex.Substring(iBegin, iPos - iBegin);

            iBegin = iPos + 1;                    // prononciation
            iPos = rIndex.IndexOf('\t', iBegin);
            e.Pinyin = rIndex.Substring(iBegin, iPos - iBegin);

            iBegin = iPos + 1;                    // meaning
            iPos = rIndex.IndexOf('\t', iBegin);
            e.Meaning = rIndex.Substring(iBegin, iPos - iBegin);

            iBegin = iPos + 1;                    // idTraditional
            iPos = rIndex.IndexOf('\t', iBegin);
            // These two ids are decimal, unlike the hexadecimal ids of wic, wid and wie.
            e.IdTraditional = int.Parse(rIndex.Substring(iBegin, iPos - iBegin));

            iBegin = iPos + 1;                    // idSimplified
            iPos = rIndex.IndexOf('\t', iBegin);
            e.IdSimplified = int.Parse(rIndex.Substring(iBegin, iPos - iBegin));

            iBegin = iPos + 1;                    // tag
            iPos = rIndex.IndexOf('\t', iBegin);
            iBegin = iPos + 1;


            return true;
        }


        // Retourne l'identifiant correspondant au mot dans les rubriques index (wic et wid)
        public int GetIdWordTraditional(String w)
        {
            return (this.GetIdWord(w, true));
        }


        // Retourne l'identifiant correspondant au mot dans les rubriques index (wic et wid)
        public int GetIdWordSimplified(String w)
        {
            return (this.GetIdWord(w, false));
        }


        // Retourne l'identifiant correspondant au mot dans les rubriques index (wic et wid)
        private int GetIdWord(string w, bool isTraditional)
        {
            // A single character in 0x2E80–0x9FFF goes straight to its wic record. Anything else
            // is hashed into wid.
            IndexedReader rwic = this.m_irWic;
            IndexedReader rwid = this.m_irWid;

            String rdWic;

            // 11904..40959 is 0x2E80..0x9FFF. The wic record number is the code minus 0x2E80, so
            // 0x4E00 reads record 8064.
            if (w.Length == 1 && 11904 <= w[0] && w[0] <= 40959)
            {
                // Sortir l'enregistrement correspondant dans le fichier Wic
                int iFrom, iTo;							// position dans l'enregistrement

                rdWic = rwic.Read(w[0] - 11904);
                // A record of two characters or fewer holds only the max-length field and no ids.
                if (rdWic == null || rdWic.Length <= 2)
                    return (0);

                iFrom = 0;
                // Wic layout: two hex digits of max word length, the traditional id, a space, the
                // simplified id, then tab-separated main and annex id lists, all in hex.
                iTo = rdWic.IndexOf(' ');			// Version traditionelle

                if (isTraditional)
                    return (Convert.ToInt32(rdWic.Substring(2, iTo - 2), 16));

                iFrom = iTo + 1;
                iTo = rdWic.IndexOf('\t', iFrom);

                string s;
                if (iTo >= 0)
                    s = rdWic.Substring(iFrom, iTo - iFrom);
                else
                    s = rdWic.Substring(iFrom);
                return Convert.ToInt32(s, 16);
            }

            int hshFind;
            int n;		// nombre de mots sous le pointeur
            int iEntry;
            int iLen;
            string wCour;
            byte[] buff;
            int iPosWordUtf8, iPosEntry, iPos;
            byte[] idWord;
            int j;
            int k;

            hshFind = GetHashFind(w);
            rdWic = rwid.Read(hshFind);
            if (rdWic == null)
                return 0;

            // Bucket layout: n in two hex digits, then n slots of 8 hex digits (4 for the byte
            // offset, 4 for the byte length), then the n bucket words, each ended by a tab. Words
            // sharing a hash are told apart by exact comparison.
            n = Convert.ToInt32(rdWic.Substring(0, 2), 16);
            iEntry = -1;

            j = 0;
            // The first word starts after the slots; for example, n = 3 gives 2 + 24 = 26.
            iLen = 2 + n * 8;
            while (j < n)
            {
                iPos = rdWic.IndexOf('\t', iLen);
                wCour = rdWic.Substring(iLen, iPos - iLen);
                if (wCour == w)
                {
                    iEntry = j;
                    break;
                }
                iLen += iPos - iLen + 1;
                j++;
            }

            if (iEntry < 0)
                return 0;

            iPosWordUtf8 = Convert.ToInt32(rdWic.Substring(2 + (iEntry * 8), 4), 16);
            // Slot offsets count UTF-8 bytes, not chars, because the preceding words can be
            // multi-byte. That is why the lookup works on a byte copy.
            buff = System.Text.Encoding.UTF8.GetBytes(rdWic);

            iPosEntry = iPosWordUtf8;

            // At the offset sits "traditional simplified ", two space-terminated hex ids; the
            // simplified lookup skips the first one.
            if (isTraditional == false)
            {
                while (buff[iPosEntry] != ' ')
                    iPosEntry++;
                iPosEntry++;
            }

            iLen = 0;
            iPos = iPosEntry;
            while (buff[iPos] != ' ')
            {
                iLen++;
                iPos++;
            }

            idWord = new byte[iLen];
            k = 0;
            iPos = iPosEntry;
            while (k < iLen)
            {
                idWord[k] = buff[iPos];
                k++;
                iPos++;
            }

            return Convert.ToInt32(System.Text.Encoding.UTF8.GetString(idWord), 16);
        }


        // Retourne l'identifiant de l'entrée dans l'index global
        public int[] GetIdEntriesMain(string w)
        {
            if (w.Length == 1
                    && 11904 <= w[0] && w[0] <= 40959)
            {
                // Sortir l'enregistrement correspondant dans le fichier Wic
                int iFrom, iTo;							// position dans l'enregistrement
                string ids = null;

                String rdWic = this.m_irWic.Read(w[0] - 11904);
                if (rdWic == null)
                    return null;

                iFrom = rdWic.IndexOf('\t');
                if (iFrom < 0)
                    return null;

                iFrom = iFrom + 1;
                iTo = rdWic.IndexOf('\t', iFrom);
                if (iTo < 0)
                    ids = rdWic.Substring(iFrom);
                else if (iTo > 0)
                    ids = rdWic.Substring(iFrom, iTo - iFrom);

                if (string.IsNullOrEmpty(ids))
                    return null;
                // The count is spaces + 1, so ids must be separated by single spaces with none
                // leading or trailing, otherwise Split yields an empty string that cannot be
                // parsed.
                int n = 1;
                foreach (char c in ids)
                    if (c == ' ')
                        n++;
                int[] idsL = new int[n];
                int i = 0;
                foreach (string s in ids.Split())
                    idsL[i++] = Convert.ToInt32(s, 16);

                return idsL;
            }

            // Other words go through the wie hash table under their search reference form.
            return GetIdEntries(VarTools.GetSearchReference(w));
        }


        // Retourne l'identifiant de l'entrée dans l'index global
        public int[] GetIdEntriesAll(string wSearch, bool fast = false)
        {
            // Returns the main ids first, then the annex ids found after the second tab of the wic
            // record.
            if (wSearch.Length == 1
                    && 11904 <= wSearch[0] && wSearch[0] <= 40959)
            {
                // Sortir l'enregistrement correspondant dans le fichier Wic
                int iFrom, iTo;							// position dans l'enregistrement
                string idsMain = null;
                string idsAnnexe = null;

                String rdWic = this.m_irWic.Read(wSearch[0] - 11904);
                if (rdWic == null)
                    return null;

                iFrom = rdWic.IndexOf('\t');
                if (iFrom < 0)
                    return null;

                iFrom = iFrom + 1;
                iTo = rdWic.IndexOf('\t', iFrom);
                if (iTo < 0)
                    idsMain = rdWic.Substring(iFrom);
                else if (iTo > 0)
                {
                    idsMain = rdWic.Substring(iFrom, iTo - iFrom);
                    idsAnnexe = rdWic.Substring(iTo + 1);
                }

                bool bMain = !string.IsNullOrEmpty(idsMain);
                bool bAnnexe = idsAnnexe != null && idsAnnexe != string.Empty;

                if (bMain == false && bAnnexe == false)
                    return null;

                int n1 = 0;
                if (bMain)
                {
                    n1 = 1;
                    foreach (char c in idsMain)
                        if (c == ' ')
                            n1++;
                }
                int n2 = 0;
                if (bAnnexe)
                {
                    n2 = 1;
                    foreach (char c in idsAnnexe)
                        if (c == ' ')
                            n2++;
                }
                int[] idsL = new int[n1 + n2];
                int iP = 0;
                if (bMain)
                {
                    foreach (string s in idsMain.Split())
                        idsL[iP++] = Convert.ToInt32(s, 16);
                }
                if (bAnnexe)
                {
                    foreach (string s in idsAnnexe.Split())
                        idsL[iP++] = Convert.ToInt32(s, 16);
                }

                return idsL;
            }

            if (fast)
            {
                // A clear bit proves the word is absent from wie, so the hashed read is skipped. A
                // set bit may still be a collision, so the full lookup follows. For example, hash
                // 13 tests byte 1 with mask 0x20.
                int iBitLookup = this.GetHashExclusion(wSearch);
                int iByte = iBitLookup / 8;
                byte oByte = this.m_Excl[iByte];
                int iBit = iBitLookup % 8;
                byte mBit = (byte)(1 << iBit);
                if ((oByte & mBit) == 0)
                    return null;
            }

            return GetIdEntries(wSearch);
        }

        private int[] GetIdEntries(string wSearch)
        {
            int hshFind;
            int n;		// nombre de mots sous le pointeur
            int iEntry;

            string rdWie;

            hshFind = GetHashFind(wSearch);
            rdWie = this.m_irWie.Read(hshFind);
            if (rdWie == null)
                return (null);

            // Rechercher l'entrée exacte pour sortir les pointeurs correspondant
            n = Convert.ToInt32(rdWie.Substring(0, 2), 16);

            iEntry = -1;
            int iLen = 2 + n * 8;
            for (int i = 0; i < n; i++)
            {
                int iPos = rdWie.IndexOf('\t', iLen);
                string wCour = rdWie.Substring(iLen, iPos - iLen);
                if (wCour == wSearch)
                {
                    iEntry = i;
                    break;
                }
                iLen += iPos - iLen + 1;
            }

            if (iEntry < 0)
                return (null);

            // Calculer la position de départ des pointeurs correspondant
            int nFrom = Convert.ToInt32(rdWie.Substring(2 + (iEntry * 8), 4), 16);
            int nLen = Convert.ToInt32(rdWie.Substring(6 + (iEntry * 8), 4), 16);
            byte[] buff = System.Text.Encoding.UTF8.GetBytes(rdWie);
            byte[] idEntries = new byte[nLen];
            int j = 0;
            int k = nFrom;
            while (j < nLen)
            {
                idEntries[j] = buff[k];
                j++;
                k++;
            }

            // Lire les pointeurs
            string[] ids = System.Text.Encoding.UTF8.GetString(idEntries).Split();
            int t = ids.Length;
            int[] idsRes = new int[t];
            for (int i = 0; i < t; i++)
            {
                idsRes[i] = Convert.ToInt32(ids[i], 16);
            }
            return idsRes;
        }

        // -----------------------------------------------------------------
        //	Retourne le hachage de recherche d'un mot
        // -----------------------------------------------------------------
        private static int GetHashFind(string w)
        {
            // Sums the chars, doubling those at odd positions, modulo 2 * 65536 = 131072, so
            // buckets run 0..131071. For example, "ab" gives 97 + 2*98 = 293.
            int c;
            int nLen = 2;
            int i;
            int somme = 0;
            int max;
            int m;
            i = 0;
            while (i < w.Length)
            {
                c = w[i];
                m = i % 2;
                if (m == 1)					// m = 0 pour w[0],w[2], =1 pour w[1]
                    c = nLen * c;
                somme = somme + c;
                i++;
            }
            max = nLen * 65536;
            return (somme % max);				// starts at 0
        }


        // -----------------------------------------------------------------
        //	Retourne le hachage d'exclusion d'un mot
        // -----------------------------------------------------------------
        private int GetHashExclusion(string w)
        {
            int c;
            // Each char after the first is rotated left within m_nBits bits by a shift that
            // advances by 11 mod 23, then summed modulo m_uMask. For example, 0x4E2D at shift 11
            // becomes (0x4E2D << 11 & 0x7FFFFF) | (0x4E2D >> 12) = 7432192 | 4 = 7432196. A single
            // char is returned unchanged. m_nBits must already be set by Open, since at zero the
            // modulo throws.
            int lenBits = 11;
            int dec;
            int i, iMax;
            int somme;
            somme = w[0];
            dec = lenBits;
            i = 1;
            iMax = w.Length;
            while (i < iMax)
            {
                c = w[i];
                c = c << (dec % m_nBits) & m_uMask | c >> (m_nBits - (dec % m_nBits));
                somme = (somme + c) % m_uMask;
                dec = (dec + lenBits) % m_nBits;
                i++;
            }
            return (somme);
        }
        public string GetTraditionalWord(int id, string w)
        {

            // id is 1-based. w is used only to find the stroke picture.
            string sl = m_irMeaningT.Read(id - 1);

            sl = EnhanceXml(sl, w);

            return GetHtml(sl);
        }
        public string GetSimplifiedWord(int id, string w)
        {

            string sl = m_irMeaningS.Read(id - 1);

            sl = EnhanceXml(sl, w);

            return GetHtml(sl);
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

        // Fonctions de génération du code HTML (CedictEntry.xsl), filltrer par dictionnaire
        private string GetHtml(string xml)
        {
            StringBuilder sbHtml;
            // The stylesheet is loaded and compiled from resources on every call.
            using (XmlReader xslReader = XmlReader.Create(Application.GetResourceStream(new Uri(m_xslName, UriKind.Relative)).Stream))
            {
                XslCompiledTransform xslTransform = new XslCompiledTransform();
                xslTransform.Load(xslReader);

                sbHtml = new StringBuilder();
                XPathDocument doc = new XPathDocument(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(xml))));
                XmlWriter xmlWriter = XmlWriter.Create(sbHtml, xslTransform.OutputSettings);
                xslTransform.Transform(doc, xmlWriter);
            }
            return sbHtml.ToString();
        }


        // Sortir le premier strokes correspondant à la lettre
        private static string GetPathStrokes(string w)
        {
            if (w == null || w.Length != 1)
                return null;

            int code = (int)w[0];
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


        // Modifie le chemin des images pour pointer sur le répertoire images
        public string CompletePaths(string xml)
        {
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(xml);

            // Compléter le chemin des images et des strokes
            Dictionary<string, string> tns = new Dictionary<string, string>();
            tns.Add("img", "images");
            tns.Add("STR", "strokes");
            tns.Add("audio", "audio");

            foreach (KeyValuePair<string, string> kp in tns)
            {
                string tagName = kp.Key;
                string subPath = kp.Value;

                foreach (XmlElement eImage in xd.GetElementsByTagName(tagName))
                    eImage.Attributes["src"].Value = m_dirData + "\\" + subPath + "\\" + eImage.Attributes["src"].Value;
            }

            // Cas particulier de l'audio
            foreach (XmlElement eEx in xd.GetElementsByTagName("ex"))
                if (eEx.Attributes["audio"] != null)
                    eEx.Attributes["audio"].Value = m_dirData + "\\audio\\" + eEx.Attributes["audio"].Value;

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

        public int GetMaxLength(int c)
        {
            if (11904 <= c && c <= 40959)
            {
                string rl = m_irWic.Read(c - 11904);
                if (rl == null)
                    return 0;

                // The first two hex digits of a wic record give the longest word starting with
                // that character. 0 means none is known.
                return Convert.ToInt32(rl.Substring(0, 2), 16);
            }

            if (55296 <= c && c <= 56319 // D800 - DBFF, High surrogates
            || 63744 <= c && c <= 64255) // F900 - FAFF, CJK compatibility ideographs
            {
                // Record 29056, just past the last per-character one (0x9FFF − 0x2E80 = 29055),
                // holds one hex number shared by all surrogates and compatibility ideographs.
                return Convert.ToInt32(m_irWic.Read(40960 - 11904), 16);
            }

            return 0;
        }

        public bool IsPureTraditionalLookup { get { return false; } }

        //
        // Méthodes pour l'ajout d'option
        // Extras
        //
        public string GetExtrasTraditional(int id)
        {
            return m_irExtrasT.Read(id - 1);
        }

        public string GetExtrasSimplified(int id)
        {
            return m_irExtrasS.Read(id - 1);
        }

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
