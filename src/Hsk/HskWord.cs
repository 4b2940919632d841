namespace SolriLix.Hsk
{
    /// <summary>
    /// A word of the HSK list (embedded hsk.dat), with its writing data.
    /// </summary>
    public class HskWord
    {
        // Level in the current HSK; a word listed twice keeps the lower one
        public int Level { get; set; }

        // Level in the old HSK (1 to 4); hsk.dat does not hold it
        public int LevelOld { get; }

        // Nombre de traits HSK, nombre de traits Kangxi
        public int NbSwrit { get; }
        public int NbTraits { get; }

        // Position dans l'index alphabétique
        public int Index { get; }

        // Nb guidelines
        public int NbGuid { get; }

        // Sous-radical, flashcards (null when absent)
        public string Radical { get; }
        public string FlashCards { get; }

        public HskWord(int level, int nbSwrit, int nbTraits, int index, int nbGuid, string radical, string flashCards)
        {
            Level = level;
            NbSwrit = nbSwrit;
            NbTraits = nbTraits;
            Index = index;
            NbGuid = nbGuid;
            Radical = radical;
            FlashCards = flashCards;
        }
    }
}
