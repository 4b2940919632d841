/*
 * Looks up Chinese words in a folder of dictionary data files. A single character between U+2E80
 * and U+9FFF is found by code point in the wic reader, and any other word by a hash bucket in wid
 * (character ids) or wie (entry ids); an optional bit table can reject a word before wie is read.
 * SetSpeed must run before any look-up, because it opens every reader these methods use and loads
 * that bit table, and InitHashExclusion must run before a fast look-up. Index search walks
 * index.dat line by line between OpenIndex and CloseIndex, and counts lines into the entry id that
 * GetIndexEntry and the extras readers take back as a 1-based record number. Entry XML gets folder
 * paths added and is turned into HTML through an XSL resource.
 */
using System;
using SolriLix.Contracts;
using SolriLix.Search;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace SolriLix.Dictionaries
{
  /// <summary>
  /// The readers and look-ups that CFacil and BasicDict share over the files of one data folder,
  /// m_dirData: Open sets the folder and reads infos.dat, SetSpeed opens the readers.
  /// </summary>
  internal class BaseDict
  {
    /// <summary>
    /// Suffix of the wid_, wic_, wie_ and xcl_ file names; SetSpeed stores it only when it opens
    /// the files from None.
    /// </summary>
    protected string m_mode;
    /// <summary>
    /// Per-character records, read at code point minus 0x2E80: two hex digits that GetMaxLength
    /// returns, the traditional id up to the first space, the simplified id, then tab-separated
    /// fields that hold the main and variant entry ids.
    /// </summary>
    protected IndexedReader m_irWic;
    /// <summary>
    /// Hash buckets of words, holding character ids; GetIdWord parses the bucket layout.
    /// </summary>
    protected IndexedReader m_irWid;
    /// <summary>
    /// Hash buckets of words, holding entry ids; GetIdEntries parses them.
    /// </summary>
    protected IndexedReader m_irWie;

    /// <summary>
    /// Bit table indexed by GetHashExclusion, at byte hash &gt;&gt; 3 and bit hash &amp; 7; a clear
    /// bit makes a fast GetIdEntriesAll return null.
    /// </summary>
    protected byte[] m_Excl;
    /// <summary>
    /// Width of the exclusion hash in bits, with m_uMask as its all-ones mask; both stay 0 until
    /// InitHashExclusion runs.
    /// </summary>
    protected int m_nBits;
    protected int m_uMask;
    protected int m_nPHExclSize;
    protected string m_dirData;
    protected string m_xslName;
    /// <summary>
    /// Set only by OpenHsk, so ReadHsk and CloseHsk throw a null reference if called before it.
    /// </summary>
    private StreamReader m_srHsk = null;
    public Speeds m_speed = Speeds.None;			// indique la vitesse actuelle
    private IndexedReader m_irIndex = null;
    protected IndexedReader m_irMeaningT = null;
    protected IndexedReader m_irMeaningS = null;
    private DateTime m_date;
    private int m_numEntries;
    private StreamReader m_readerIndex;
    /// <summary>
    /// Number of index.dat lines read since OpenIndex, which is the 1-based line number of the last
    /// line read.
    /// </summary>
    private int m_idEntry;
    protected IndexedReader m_irExtrasS;
    protected IndexedReader m_irExtrasT;

    public int GetIdWordTraditional(string w)
    {
      return GetIdWord(w, true);
    }
    public int GetIdWordSimplified(string w)
    {
      return GetIdWord(w, false);
    }
    /// <summary>
    /// Returns the traditional or simplified id of a word as a hex number. A single character in
    /// 0x2E80..0x9FFF is read straight from its wic record, and any other word from the wid bucket
    /// that GetHashFind picks. Returns 0 when there is no record or no match.
    /// </summary>
    private int GetIdWord(string w, bool isTraditional)
    {
      if (w.Length == 1 && 0x2e80 <= w[0] && w[0] <= 0x9fff)
      {
        // Records are indexed from 0x2E80, so U+4E00 reads record 0x1F80 (8064).
        string wic = m_irWic.Read(w[0] - 0x2e80);
        // A record of two characters or fewer holds only the leading two-digit field and no ids.
        if ((wic == null) || wic.Length <= 2)
        {
          return 0;
        }
        int iposSp = wic.IndexOf(' ');
        if (isTraditional)
        {
          // The traditional id lies between the two leading digits and the first space: in "1450
          // 4E03 gong1" it is "50", which gives 0x50 = 80.
          return Convert.ToInt32(wic.Substring(2, iposSp - 2), 16);
        }
        else
        {
          int start = iposSp + 1;
          // The simplified id ends at the next space, before the pinyin, or at the tab.
          int iposTab = wic.IndexOfAny(new[] { ' ', '\t' }, start);
          string s;
          if (iposTab >= 0)
          {
            // "1450 4E03 gong1\tTekoa\t..."
            s = wic.Substring(start, iposTab - start);
          }
          else
          {
            // "526A 5207 qie1:qie4\n"
            s = wic.Substring(start);
          }
          // In "1450 4E03 gong1" the text from index 5 to the space at index 9 is "4E03", which
          // gives 19971.
          return Convert.ToInt32(s, 16);
        }
      }
      else
      {
        // Different words can share a bucket, so the record lists every word that hashed there and
        // the loop below picks the one equal to w.
        int hashFind = GetHashFind(w);
        string wid = m_irWid.Read(hashFind);
        if (wid == null)
        {
          return 0;
        }
        // Bucket layout: two hex digits of element count, then one 8-character slot per element
        // starting at index 2, then the words, each ended by a tab. With nElem 2, the words begin
        // at index 18.
        int nElem = Convert.ToInt32(wid.Substring(0, 2), 16);
        int found = -1;
        int i = 0;
        int mpos = 2 + 8 * nElem;
        for (; i < nElem; i++)
        {
          // Every stored word must end with a tab: if it does not, IndexOf returns -1, pos turns
          // negative and Substring throws.
          int pos = wid.IndexOf('\t', mpos) - mpos;
          if (wid.Substring(mpos, pos) == w)
          {
            found = i;
            break;
          }
          mpos += pos + 1;
        }
        if (found < 0)
        {
          return 0;
        }
        // Only the first four hex digits of the slot are used here. They give a byte offset into
        // the UTF-8 form of the record, not a character index, which is why the record is encoded
        // to bytes below.
        int initialPos = Convert.ToInt32(wid.Substring(2 + found * 8, 4), 16);

        var aBytes = Encoding.UTF8.GetBytes(wid);
        
        int nextIdx = initialPos;
        // The data at the offset holds space-separated fields, with the traditional id first and
        // the simplified id after the first space.
        if (! isTraditional)
        {
          int iToken = initialPos;
          while (aBytes[iToken] != ' ')
            iToken ++;
          nextIdx = iToken + 1;
        }
        int len = 0;
        int indexToken = nextIdx;
        // The field must be followed by a space, or the index runs past the end of the array and
        // throws.
        while (aBytes[indexToken] != ' ')
        {
          len ++;
          indexToken ++;
        }
        byte[] aBytesWord = new byte[len];
        int iCopy = 0;
        int iCopyBase = nextIdx;
        while (iCopy < len)
        {
          aBytesWord[iCopy] = aBytes[iCopyBase];
          iCopy ++;
          iCopyBase ++;
        }
        // Example: the bytes "4E2D " at the offset give 0x4E2D = 20013.
        return Convert.ToInt32(Encoding.UTF8.GetString(aBytesWord), 16);
      }
    }

    /// <summary>
    /// Returns the main entry ids. For a single character in 0x2E80..0x9FFF, these are the
    /// space-separated hex numbers between the first and second tab of its wic record. Any other
    /// word goes through VarTools.GetSearchReference and then the wie look-up. Returns null when
    /// nothing is found.
    /// </summary>
    public int[] GetIdEntriesMain(string w)
    {
      if (w.Length == 1 &&
          0x2e80 <= w[0] &&
          w[0] <= 0x9fff)
      {
        string strEntries = null;
        string wic = m_irWic.Read(w[0] - 0x2e80);
        if (wic == null)
        {
          return null;
        }
        int iposTab = wic.IndexOf('\t');
        if (iposTab < 0)
        {
          return null;
        }
        //1450 4E03 gong1\tTekoa\t43714 8983F 8A5E
        //4ED9 4EFD fang3\t--7
        int start = iposTab + 1;
        // With no second tab, the main list runs to the end of the record; variant ids after a
        // second tab are left out here, unlike in GetIdEntriesAll.
        iposTab = wic.IndexOf('\t', start);
        if (iposTab < 0)
        {
          strEntries = wic.Substring(start);
        }
        else
        {
          if (iposTab > 0)
          {
            strEntries = wic.Substring(start, iposTab - start);
          }
        }
        if (string.IsNullOrEmpty(strEntries))
        {
          return null;
        }
        // The array size is the number of spaces plus one, which matches what Split() yields when
        // single spaces separate the ids; "1A 2B" gives [26, 43].
        int nb = 1;
        foreach (char c in strEntries)
        {
          if (c == ' ')
          {
            nb ++;
          }
        }
        int[] entries = new int[nb];
        int ient = 0;
        foreach (string s in strEntries.Split())
        {
          entries[ient++] = Convert.ToInt32(s, 16);
        }
        return entries;
      }
      
      var wSearch = VarTools.GetSearchReference(w);
      {
        return GetIdEntries(wSearch);
      }
 
    }
    /// <summary>
    /// Works like GetIdEntriesMain, but for single characters it appends the variant ids after the
    /// second tab, with the main ids first; any other word is looked up as given, without
    /// GetSearchReference. Example: main "1A 2B" and variants "3C" give [26, 43, 60].
    /// </summary>
    public int[] GetIdEntriesAll(string wSearch, bool fast = false)
    {
      if (wSearch.Length == 1 &&
          0x2e80 <= wSearch[0] && wSearch[0] <= 0x9fff)
      {
        string strEntriesMain = null;
        string strEntriesVariants = null;
        string wic = m_irWic.Read(wSearch[0] - 0x2e80);
        if (wic == null)
        {
          return null;
        }
        int iposTab = wic.IndexOf('\t');
        if (iposTab < 0)
        {
          return null;
        }
        int start = iposTab + 1;
        iposTab = wic.IndexOf('\t', start);
        if (iposTab < 0)
        {
          strEntriesMain = wic.Substring(start);
        }
        else
        {
          if (iposTab > 0)
          {
            strEntriesMain = wic.Substring(start, iposTab - start);
            strEntriesVariants = wic.Substring(iposTab + 1);
          }
        }
        bool mainExist = (!string.IsNullOrEmpty(strEntriesMain));
        bool varExist = ((strEntriesVariants != null) &&
                         (strEntriesVariants != string.Empty));
        if ((!mainExist) && (!varExist))
        {
          return null;
        }
        int nbMain = 0;
        if (mainExist)
        {
          nbMain = 1;
          foreach (char c in strEntriesMain)
          {
            if (c == ' ')
            {
              nbMain ++;
            }
          }
        }
        int nbVariant = 0;
        if (varExist)
        {
          nbVariant = 1;
          foreach (char c in strEntriesVariants)
          {
            if (c == ' ')
            {
              nbVariant ++;
            }
          }
        }
        var entries = new int [nbMain+nbVariant];
        int ient = 0;
        if (mainExist)
        {
          foreach (string s in strEntriesMain.Split())
          {
            entries[ient++] = Convert.ToInt32(s, 16);
          }
        }
        if (varExist)
        {
          foreach (string s in strEntriesVariants.Split())
          {
            entries[ient++] = Convert.ToInt32(s, 16);
          }
        }
        return entries;
      }
      
      // Fast mode checks the exclusion bit table first and returns null without reading wie when
      // the word's bit is clear. It needs SetSpeed to have loaded m_Excl and InitHashExclusion to
      // have run.
      if (fast)
      {
        int hashExcl = GetHashExclusion(wSearch);
        // Example: "AA" hashes to 133185, so bit 1 of byte 16648 is tested.
        byte cexcl = m_Excl[hashExcl >> 3];
        int bpos = hashExcl & 7;
        if ((cexcl & (1 << bpos)) == 0)
        {
          return null;
        }
      }
      return GetIdEntries(wSearch);
    }

    /// <summary>
    /// Reads the wie bucket, which has the same layout as wid in GetIdWord, but uses the whole
    /// 8-character slot: four hex digits of byte offset and four of byte length. Slot "002A0009"
    /// takes 9 bytes from byte 42, and that slice is split on whitespace into hex entry ids.
    /// </summary>
    private int[] GetIdEntries(string wSearch)
    {
      int hashFind = GetHashFind(wSearch);
      string wie = m_irWie.Read(hashFind);
      if (wie == null)
      {
        return null;
      }
      int nElem = Convert.ToInt32(wie.Substring(0, 2), 16);
      int found = -1;
      int i = 0;
      int mpos = 2 + 8 * nElem;
      for (; i < nElem; i++)
      {
        int pos = wie.IndexOf('\t', mpos) - mpos;
        if (wie.Substring(mpos, pos) == wSearch)
        {
          found = i;
          break;
        }
        mpos += pos + 1;
      }
      if (found < 0)
      {
        return null;
      }
      int initialPos = Convert.ToInt32(wie.Substring(2 + found * 8, 4), 16);
      int len = Convert.ToInt32(wie.Substring(6 + found * 8, 4), 16);

      var aBytes = Encoding.UTF8.GetBytes(wie);
      var aBytesNeeded = new byte[len];
      int iCopy = 0;
      int iCopyBase = initialPos;
      while (iCopy < len)
      {
        aBytesNeeded[iCopy] = aBytes[iCopyBase];
        iCopy ++;
        iCopyBase ++;
      }
      string strEntriesWIE = Encoding.UTF8.GetString(aBytesNeeded);
      var sNumEntries = strEntriesWIE.Split();
      int nbEntries = sNumEntries.Length;
      var entries = new int [nbEntries];
      for (int ie = 0; ie < nbEntries; ie ++)
      {
        entries[ie] = Convert.ToInt32(sNumEntries[ie], 16);
      }
      return entries;
    }

    /// <summary>
    /// Sums the UTF-16 code units, doubling every unit at an odd position, and keeps the sum modulo
    /// 131072, which is used as the wid or wie record index. Example: "ab" gives 97 + 2*98 = 293.
    /// </summary>
    private static int GetHashFind(string w)
    {
        int mult = 2;
        int hashFind = 0;
        for (int i = 0; i < w.Length; i++)
        {
            int c = w[i];
            if (i % 2 == 1)
            {
                c = mult * c;
            }
            hashFind += c;
        }

        return hashFind % (mult * 65536);
    }

    /// <summary>
    /// Starts from the first code unit and adds each later one rotated left within m_nBits bits,
    /// keeping the sum modulo m_uMask. The rotation grows by 11 each time, modulo m_nBits (11, 22,
    /// 10, 21, ...). A one-character word hashes to its own code unit. With m_nBits at 23, "AA"
    /// gives 65 + (65 &lt;&lt; 11) = 133185. Until InitHashExclusion sets m_nBits, the modulo by
    /// zero throws for words longer than one character.
    /// </summary>
    private int GetHashExclusion(string w)
    {
      int hash = w[0];
      int nBitStart = 11;
      int nBitRot = nBitStart;
      int i = w.Length - 1;
      int pos = 1;
      while (i > 0)
      {
        int c = w[pos];
        c = ((c << (nBitRot % m_nBits)) & m_uMask) 
              | (c >> (m_nBits - (nBitRot % m_nBits)));
        hash = (hash + c) % m_uMask;
        nBitRot = (nBitRot + nBitStart) % m_nBits;
        i -= 1;
        pos += 1;
      }
      return hash;
    }

    /// <summary>
    /// Sets the parameters of GetHashExclusion; Open calls it once the data is accepted.
    /// </summary>
    protected void InitHashExclusion()
    {
      // Paramètres pour la gestion du linkage automatique
      //
      m_nBits = 23;			// 2 puissance nBits = nombre de hachages
      // With 23 bits, int.MaxValue >> 8 is 8388607 = 2^23 - 1, and m_nPHExclSize is 2 << 22 =
      // 8388608, so a full bit table covers 1048576 bytes.
      m_uMask = int.MaxValue >> (31 - m_nBits);
      m_nPHExclSize = 2 << (m_nBits - 1);
    }

    /// <summary>
    /// The file name joins the level and an optional "_t": level 3 traditional opens whs3_t.dat in
    /// the data folder.
    /// </summary>
    public void OpenHsk(int level, bool isTraditional)
    {
      m_srHsk = new StreamReader(m_dirData + "\\whs" + level + (isTraditional ? "_t" : "") + ".dat");
    }

    /// <summary>
    /// Returns the next line that is not empty and does not start with '#', or null at the end of
    /// the file.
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
    /// Skips the empty and '#' lines that ReadHsk skips, and keeps the text before the first tab
    /// of every other line, which must contain a tab or Substring throws. Duplicates collapse in
    /// the set.
    /// </summary>
    public HashSet<string> GetListHsk(int level, bool isTraditional)
    {
      var list = new HashSet<string>();
      using (var sr = new StreamReader(m_dirData + "\\whs" + level + (isTraditional ? "_t" : "") + ".dat"))
      {
        string rl;
        while ((rl = sr.ReadLine()) != null)
        {
          if (rl.Length == 0 || rl[0] == '#')
            continue;
          int cPos = rl.IndexOf('\t');
          rl = rl.Substring(0, cPos);
          list.Add(rl);
        }
      }
      return list;
    }

    /// <summary>
    /// Only the Drive bits of speed count, and only a ParseAndLookup request does anything. From
    /// None, it opens the index, the mode-specific wid, wic and wie readers, and the meaning and
    /// extras readers, and loads the exclusion table. Once the speed is ParseAndLookup, nothing is
    /// reopened.
    /// </summary>
    public void SetSpeed(Speeds speed, string mode)
    {

      Speeds requested = speed & Speeds.Drive;
      Speeds current = m_speed & Speeds.Drive;

      if (requested == Speeds.ParseAndLookup)
      {
        //
        // Demande de niveau ParseAndLookup
        //
        switch (current)
        {
          case Speeds.None:		// ouvrir s'il n'y avait rien d'initialisé
            // File variants are chosen by the mode given when they are opened. A later
            // change of mode does not reopen them.
            m_mode = mode;
            m_irIndex = IndexedReader.Create(m_dirData, "index", true);
            m_irWid = IndexedReader.Create(m_dirData, "wid_" + m_mode, true);
            m_irWic = IndexedReader.Create(m_dirData, "wic_" + m_mode, true);
            m_irWie = IndexedReader.Create(m_dirData, "wie_" + m_mode, true);
            break;

          case Speeds.ParseAndLookup:	// nothing to do, déjà tout fait
            break;
        }

        //
        // Demande de niveau lookup définitif
        //
        switch (current)
        {
          case Speeds.None:
            m_irMeaningT = IndexedReader.Create(m_dirData, "meaning_t", false);
            m_irMeaningS = IndexedReader.Create(m_dirData, "meaning_s", false);
            m_irExtrasT = IndexedReader.Create(m_dirData, "xt", false);
            m_irExtrasS = IndexedReader.Create(m_dirData, "xs", false);

            // m_mode was set by the first switch, which tested the same current value of None.
            m_Excl = File.ReadAllBytes(m_dirData + "\\xcl_" + m_mode + ".dat");
            break;

          case Speeds.ParseAndLookup:				// Plus rapide que ça
            break;
        }
        // The stored value keeps only the Drive bits, and a current speed already above the
        // request stays as it is.
        if (requested > current)
          m_speed = requested;
      }

    }

    public Speeds GetSpeed()
    {
      return m_speed;
    }

    // Retroune la date du dictionnaire
    public virtual DateTime Date
    {
      get { return m_date; }
    }

    // Retourne le nombre d'entrées dans le dictionnaire
    public int NumEntries
    {
      get { return m_numEntries; }
    }

    // Lit les informations du dictionnaire (nombre d'entrées, date)
    protected void GetDictInfos()
    {
      // Reads key=value lines, trimming both sides and matching keys without regard to case; only
      // entries and date are used. Other keys and lines without '=' are skipped. "Entries =
      // 120000" sets 120000, and a value that int.Parse or DateTime.Parse cannot read throws.
      using (StreamReader sr = new StreamReader(m_dirData + "\\infos.dat"))
      {

        string lg;
        while ((lg = sr.ReadLine()) != null)
        {
          if (string.IsNullOrEmpty(lg)) continue;
          if (lg[0] == '#') continue;

          int iEq = lg.IndexOf('=');
          if (iEq < 0) continue;

          string sKey = lg.Substring(0, iEq).Trim();
          string sVal = lg.Substring(iEq + 1).Trim();

          switch (sKey.ToLower())
          {
            case "entries":
              m_numEntries = int.Parse(sVal);
              break;

            case "date":
              m_date = DateTime.Parse(sVal);
              break;
          }
        }
      }
    }

    // ==============================================
    //		Partie obligatoire de la recherche
    // ==============================================
    // Ouvre l'index du dictionnaire

    public void OpenIndex()
    {
      // Restarts the line counter that ReadIndex returns as the entry id.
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
      while (true)
      {
        string rlIndex;
        rlIndex = m_readerIndex.ReadLine();
        if (rlIndex == null)
          return 0;

        // Every line read, matching or not, advances the counter, so the returned id is the line
        // number of the match and the next call resumes after it.
        m_idEntry++;


        // Aller chercher le mot qui sert de référence

        int iBegin;
        int iEnd;
        string sSimplified;
        string sTraditional;

        if ((options & Searches.ByChinese) == Searches.ByChinese)
        {
          // Recherche en chinois exclusivemnt
          //
          iBegin = 0;
          // Chinese search expects each line to start with two tab-ended fields, simplified then
          // traditional; a line without them throws in Substring.
          iEnd = rlIndex.IndexOf('\t');
          sSimplified = rlIndex.Substring(iBegin, iEnd - iBegin);

          iBegin = iEnd + 1;
          iEnd = rlIndex.IndexOf('\t', iBegin);
          sTraditional = rlIndex.Substring(iBegin, iEnd - iBegin);


          // En traditionel, on peut lancer la recherche dès le départ.
          // En simplifié, on doit vérifier d'abord la version traditionelle, puis la version simplifiée
          //
          if (sTraditional.Length >= needle.Length && IsMatch(needle, options, sTraditional))
            return m_idEntry;

          // The length checks stop Start and End in IsMatch from calling Substring on text shorter
          // than the needle, which would throw.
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
          // Non-Chinese search uses the text after the first "/A", up to the next tab or the end
          // of the line, so "...\t/Ahello\t..." yields "hello". A line without "/A" leaves pos at
          // -1, and IndexOf then throws.
          int iTab = rlIndex.IndexOf('\t', pos);
          pos += 2;
          string s;
          if (iTab >= 0)
            s = rlIndex.Substring(pos, iTab - pos);
          else
            s = rlIndex.Substring(pos);

          if (s.Length >= needle.Length)
          {
            // break leaves the loop, and the method returns the current line number.
            if (IsMatch(needle, options, s))
              break;
          }
        }
      }

      return (m_idEntry);
    }

    private bool IsMatch(string needle, Searches options, string text)
    {
      // Compares ordinally, using the Method bits of options, and any other method value gives
      // false. With needle "ab" and text "cab", Anywhere and End match, but Start and Exact do
      // not.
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
      // Entry ids are 1-based and records 0-based, so id 1 reads record 0.
      String rIndex = this.m_irIndex.Read(idEntry - 1);
      if (rIndex == null)
        return false;

      int iBegin;
      // The first field is skipped. Then come simplified, traditional, pinyin, meaning, the
      // decimal traditional and simplified ids, and tags. Each must be followed by a tab, or
      // Substring gets a negative length and throws.
      int iPos = rIndex.IndexOf('\t');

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
      e.IdTraditional = int.Parse(rIndex.Substring(iBegin, iPos - iBegin));

      iBegin = iPos + 1;                    // idSimplified
      iPos = rIndex.IndexOf('\t', iBegin);
      e.IdSimplified = int.Parse(rIndex.Substring(iBegin, iPos - iBegin));

      iBegin = iPos + 1;                    // tag
      iPos = rIndex.IndexOf('\t', iBegin);
      e.Tags = rIndex.Substring(iBegin, iPos - iBegin);


      return true;
    }

    // Fonctions de génération du code HTML (CedictEntry.xsl), filltrer par dictionnaire
    protected string GetHtml(string xml)
    {
      StringBuilder sbHtml;
      // The XSL resource named by m_xslName is read and compiled again on every call. The XML
      // string is encoded to UTF-8 and parsed as an XPathDocument, and the transform writes into
      // sbHtml with the stylesheet's output settings.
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

    // Modifie le chemin des images pour pointer sur le répertoire images
    public string CompletePaths(string xml)
    {
      // Adds the data folder and its images, strokes or audio subfolder in front of the src of
      // every img, STR and audio element, so <img src="a.png"/> gets m_dirData\images\a.png. Each
      // such element must have a src attribute, or reading its Value throws.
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

    public int GetMaxLength(int c)
    {
      // 11904 and 40959 are 0x2E80 and 0x9FFF, the same range and offset as the wic look-ups
      // above. The result is the record's two leading hex digits, so "1450 ..." gives 0x14 = 20.
      if (11904 <= c && c <= 40959)
      {
        string rl = m_irWic.Read(c - 11904);
        if (rl == null)
          return 0;

        return Convert.ToInt32(rl.Substring(0, 2), 16);
      }

      if (55296 <= c && c <= 56319 // D800 - DBFF, High surrogates
      || 63744 <= c && c <= 64255) // F900 - FAFF, CJK compatibility ideographs
      {
        // Both of these ranges read the single record 40960 - 11904 = 29056, one past the last
        // character record, and parse all of it as hex.
        return Convert.ToInt32(m_irWic.Read(40960 - 11904), 16);
      }

      return 0;
    }

    //
    // Méthodes pour l'ajout d'option
    // Extras
    //
    public string GetExtrasTraditional(int id)
    {
      // Extras are stored 0-based under 1-based entry ids, as in GetIndexEntry.
      return m_irExtrasT.Read(id - 1);
    }

    public string GetExtrasSimplified(int id)
    {
      return m_irExtrasS.Read(id - 1);
    }
  }

}
