using System;
using SolriLix.Search;
using System.Text;

namespace SolriLix.Dictionaries
{
  internal class BaseDict
  {
    protected string m_mode;
    protected IndexedReader m_irWic;
    protected IndexedReader m_irWid;
    protected IndexedReader m_irWie;

    protected byte[] m_Excl;
    protected int m_nBits;
    protected int m_uMask;
    protected int m_nPHExclSize;

    public int GetIdWordTraditional(string w)
    {
      return GetIdWord(w, true);
    }
    public int GetIdWordSimplified(string w)
    {
      return GetIdWord(w, false);
    }
    private int GetIdWord(string w, bool isTraditional)
    {
      // A single character in the range 0x2E80..0x9FFF is looked up directly in the per-character
      // file, indexed by its offset from 0x2E80; anything else goes through the hashed word file.
      if (w.Length == 1 && 0x2e80 <= w[0] && w[0] <= 0x9fff)
      {
        string wic = m_irWic.Read(w[0] - 0x2e80);
        // A record of two characters or fewer holds no ids, so 0 means "not found".
        if ((wic == null) || wic.Length <= 2)
        {
          return 0;
        }
        int iposSp = wic.IndexOf(' ');
        if (isTraditional)
        {
          // The traditional id runs from offset 2 up to the first space, read as hex; a record
          // with no space makes the length negative and throws.
          return Convert.ToInt32(wic.Substring(2, iposSp - 2), 16);
        }
        else
        {
          int start = iposSp + 1;
          int iposTab = wic.IndexOf('\t', start);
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
          return Convert.ToInt32(s, 16);
        }
      }
      else
      {
        int hashFind = GetHashFind(w);
        string wid = m_irWid.Read(hashFind);
        if (wid == null)
        {
          return 0;
        }
        int nElem = Convert.ToInt32(wid.Substring(0, 2), 16);
        int found = -1;
        int i = 0;
        // Record layout: two hex digits of count, then eight hex digits per element (four of byte
        // offset, four of length), then tab-terminated keys. For example, nElem = 3 puts the first
        // key at 2 + 24 = 26.
        int mpos = 2 + 8 * nElem;
        for (; i < nElem; i++)
        {
          // A key missing its terminating tab gives a negative length and Substring throws.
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
        // The offset counts UTF-8 bytes, not chars, so it is resolved against the byte array
        // below.
        int initialPos = Convert.ToInt32(wid.Substring(2 + found * 8, 4), 16);

        var aBytes = Encoding.UTF8.GetBytes(wid);
        
        int nextIdx = initialPos;
        // The simplified id is the second space-delimited token, so skip past the first one.
        if (! isTraditional)
        {
          int iToken = initialPos;
          while (aBytes[iToken] != ' ')
            iToken ++;
          nextIdx = iToken + 1;
        }
        int len = 0;
        int indexToken = nextIdx;
        // The token must end with a space; without one the scan runs past the array and throws.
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
        return Convert.ToInt32(Encoding.UTF8.GetString(aBytesWord), 16);
      }
    }

    /// <summary>
    /// Returns the entries of the main field only, or null when the field is missing or empty; a
    /// multi-character word is first mapped to its search reference.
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
        iposTab = wic.IndexOf('\t', start);
        // The entries are the field after the first tab, ended by the next tab or by the end of
        // the record.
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
        // The count is one more than the number of spaces, so it must match what Split() yields; a
        // double space gives an empty token, which fails in Convert.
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
    /// Single characters return the main entries followed by the variant entries. With fast set, a
    /// word whose bit is clear in m_Excl returns null without reading the word file.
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
      
      if (fast)
      {
        int hashExcl = GetHashExclusion(wSearch);
        // The hash selects one bit: for example, hash 19 means byte 2, bit 3.
        byte cexcl = m_Excl[hashExcl >> 3];
        int bpos = hashExcl & 7;
        if ((cexcl & (1 << bpos)) == 0)
        {
          return null;
        }
      }
      return GetIdEntries(wSearch);
    }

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
    /// Odd positions are weighted by 2, and the sum is folded into 0..131071, the key space of the
    /// indexed readers.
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
    /// Each following char is rotated within m_nBits bits by a step that grows by 11 each time,
    /// then added modulo m_uMask. The result indexes bits of m_Excl, which must hold at least
    /// m_uMask bits.
    /// </summary>
    private int GetHashExclusion(string w)
    {
      int hashFind = w[0];
      int nBitStart = 11;
      int nBitRot = nBitStart;
      int i = w.Length - 1;
      int pos = 1;
      while (i > 0)
      {
        int c = w[pos];
        c = ((c << (nBitRot % m_nBits)) & m_uMask) 
              | (c >> (m_nBits - (nBitRot % m_nBits)));
        hashFind = (hashFind + c) % m_uMask;
        nBitRot = (nBitRot + nBitStart) % m_nBits;
        i -= 1;
        pos += 1;
      }
      return hashFind;
    }
  }

}
