/*
 * Builds and runs a multiple-choice test in which the learner sees a word's pinyin and picks its
 * meaning from five options. Create runs the inherited Init. The GetList override fetches the
 * sorted list and turns each entry into a BEntry holding its meaning, four distractor meanings
 * from the raw list and a random correct slot. The distractor cursor m_posDummy carries over from
 * one word to the next. NextQuestion lays out the options for the next entry, and SetAnswer
 * records the pick's outcome in that entry's S.
 */
using System;
using System.Collections.Generic;

namespace SolriLix.Tests
{
    public class BTestModel : TestBaseModel
    {
        /// <summary>
        /// Raw list count, refreshed by each GetDummies call and used as NextPosDummy's modulus.
        /// </summary>
        private int m_countDummies;
        /// <summary>
        /// Cursor into the raw list for distractor picks. It is not reset between words, so each
        /// search starts where the last one stopped.
        /// </summary>
        private int m_posDummy;

        private List<string> m_listDummies = new List<string>();
        /// <summary>
        /// Choice rows for the current question. This class only appends to it, and BTestView
        /// clears it before each NextQuestion call.
        /// </summary>
        public List<BChoice> ListChoices = new List<BChoice>();

        private string m_meaning1;
        /// <summary>
        /// Meaning1 to Meaning5 hold the option texts in display order. Each setter raises
        /// OnPropertyChanged with its own name so bound text refreshes.
        /// </summary>
        public string Meaning1 { get { return m_meaning1; } set { m_meaning1 = value; OnPropertyChanged("Meaning1"); } }
        private string m_meaning2;
        public string Meaning2 { get { return m_meaning2; } set { m_meaning2 = value; OnPropertyChanged("Meaning2"); } }
        private string m_meaning3;
        public string Meaning3 { get { return m_meaning3; } set { m_meaning3 = value; OnPropertyChanged("Meaning3"); } }
        private string m_meaning4;
        public string Meaning4 { get { return m_meaning4; } set { m_meaning4 = value; OnPropertyChanged("Meaning4"); } }
        private string m_meaning5;
        public string Meaning5 { get { return m_meaning5; } set { m_meaning5 = value; OnPropertyChanged("Meaning5"); } }

        /// <summary>
        /// Returns a model that has already been through the inherited Init; TestsView reads
        /// ListTest.Count right after this call.
        /// </summary>
        public static BTestModel Create()
        {
            BTestModel model = new BTestModel();
            model.Init();
            return model;
        }

        protected override void GetList()
        {
            // The base sorted list is fetched first because GetListTest reads ListSorted and
            // base.Count.
            base.GetSortedList();
            GetListTest();
            return;
        }

        protected override void GetListTest()
        {
            // Starts the cursor from the clock's low 15 bits, reduced modulo the raw count: ticks
            // ending in 0x1234 (4660) with 100 raw entries start at 60. An empty raw list makes
            // this throw DivideByZeroException.
            m_posDummy = (int)(DateTime.Now.Ticks & 0x7FFF) % m_listRaw.Count;

            Random random = new Random();

            for (int i = 0; i < base.Count; i++)
            {
                TestEntry sortEntry = ListSorted[i];

                BEntry entry = new BEntry(sortEntry.Chinese);

                // Pinyin and meaning are looked up from the entry's Ids; the other fields are
                // copied from the sorted entry unchanged.
                entry.Pinyin = GetPinyin(sortEntry.Ids);
                entry.Meaning = GetMeaning(sortEntry.Ids);

                entry.Chinese = sortEntry.Chinese;
                entry.Ids = sortEntry.Ids;
                entry.N = sortEntry.N;
                entry.S = sortEntry.S;
                entry.T = sortEntry.T;
                entry.Sort = sortEntry.Sort;

                GetDummies(entry);

                // Random.Next excludes its upper bound, so the correct slot is 1 to 5, one for
                // each case in NextQuestion.
                entry.correctChoice = random.Next(1, 6);

                // ListTest keeps the order of ListSorted.
                ListTest.Add(entry);
            }

            return;
        }

        /// <summary>
        /// Picks four meanings from distinct words, none equal to the tested word. Each loop needs
        /// enough distinct Chinese values in the raw list to end; NextPosDummy's stride reaches
        /// every entry unless the count is a multiple of 23.
        /// </summary>
        private void GetDummies(BEntry e)
        {
            m_countDummies = m_listRaw.Count;

            TestEntry entry1;
            while (true)
            {
                entry1 = m_listRaw[m_posDummy];
                if(entry1.Chinese != e.Chinese)
                {
                    break;
                }
                // Only rows with the tested word's Chinese text are skipped; the cursor stays on
                // the accepted row until after the loop.
                m_posDummy = NextPosDummy();
            } ;
            TestEntry entry2;
            string chinese1 = entry1.Chinese;

            // Moves past the accepted row, so the next search starts at a new position.
            m_posDummy = NextPosDummy();
            e.Dummy1 = GetMeaning(entry1.Ids);

            string chinese2;
            while (true)
            {
                entry2 = m_listRaw[m_posDummy];
                chinese2 = entry2.Chinese;
                // Comparison is by string value, so raw rows that share the same Chinese text
                // count as one word and cannot supply two options.
                if (chinese2 != e.Chinese && chinese2 != chinese1)
                {
                    break;
                }
                m_posDummy = NextPosDummy();
            } ;

            m_posDummy = NextPosDummy();
            e.Dummy2 = GetMeaning(entry2.Ids);

            TestEntry entry3;
            string chinese3;
            while (true)
            {
                entry3 = m_listRaw[m_posDummy];
                chinese3 = entry3.Chinese;
                if (chinese3 != e.Chinese && chinese3 != chinese1 && chinese3 != chinese2)
                {
                    break;
                }
                m_posDummy = NextPosDummy();
            } ;

            m_posDummy = NextPosDummy();
            e.Dummy3 = GetMeaning(entry3.Ids);

            TestEntry entry4;
            while (true)
            {
                entry4 = m_listRaw[m_posDummy];
                string chinese4 = entry4.Chinese;
                if (chinese4 != e.Chinese && chinese4 != chinese1 && 
                    chinese4 != chinese2 && chinese4 != chinese3)
                {
                    break;
                }
                m_posDummy = NextPosDummy();
            } ;

            // This last advance leaves the cursor past the fourth pick, which is where the next
            // word's search begins.
            m_posDummy = NextPosDummy();
            e.Dummy4 = GetMeaning(entry4.Ids);
            return;
        }

        private int NextPosDummy()
        {
            // Stride of 23 through the raw list, wrapping at its count. With 50 entries, position
            // 40 goes to 13. A count that is a multiple of 23 takes a stride of 24, so the steps
            // still reach at least 23 entries.
            return (m_posDummy + (m_countDummies % 23 == 0 ? 24 : 23)) % m_countDummies;
        }

        private void Add(string text, int choice, int correctChoice)
        {
            // Each row carries its slot number and the entry's correct slot.
            ListChoices.Add(new BChoice(text, choice, correctChoice));
        }


        public override void NextQuestion()
        {
            BEntry entry = GetNextEntry() as BEntry;
            // If GetNextEntry yields null or a non-BEntry, the Meaning properties and Step stay as
            // they were.
            if (entry == null)
            {
                return;
            }

            Pinyin = entry.Pinyin;

            // The correct meaning goes into the slot named by correctChoice, and Dummy1 to Dummy4
            // fill the other slots in order. For correctChoice 3 the slots read Dummy1, Dummy2,
            // Meaning, Dummy3, Dummy4. Meaning1 to Meaning5 and the ListChoices rows always get
            // the same order.
            switch (entry.correctChoice)
            {
                case 1:
                    {
                        Meaning1 = entry.Meaning;
                        Meaning2 = entry.Dummy1;
                        Meaning3 = entry.Dummy2;
                        Meaning4 = entry.Dummy3;
                        Meaning5 = entry.Dummy4;

                        Add(entry.Meaning, 1, entry.correctChoice);
                        Add(entry.Dummy1, 2, entry.correctChoice);
                        Add(entry.Dummy2, 3, entry.correctChoice);
                        Add(entry.Dummy3, 4, entry.correctChoice);
                        Add(entry.Dummy4, 5, entry.correctChoice);
                        break;
                    }
                case 2:
                    {
                        Meaning1 = entry.Dummy1;
                        Meaning2 = entry.Meaning;
                        Meaning3 = entry.Dummy2;
                        Meaning4 =  entry.Dummy3;
                        Meaning5 = entry.Dummy4;

                        Add(entry.Dummy1, 1, entry.correctChoice);
                        Add(entry.Meaning, 2, entry.correctChoice);
                        Add(entry.Dummy2, 3, entry.correctChoice);
                        Add(entry.Dummy3, 4, entry.correctChoice);
                        Add(entry.Dummy4, 5, entry.correctChoice);
                        break;
                    }
                case 3:
                    {
                        Meaning1 = entry.Dummy1;
                        Meaning2 = entry.Dummy2;
                        Meaning3 = entry.Meaning;
                        Meaning4 = entry.Dummy3;
                        Meaning5 = entry.Dummy4;

                        Add(entry.Dummy1, 1, entry.correctChoice);
                        Add(entry.Dummy2, 2, entry.correctChoice);
                        Add(entry.Meaning, 3, entry.correctChoice);
                        Add(entry.Dummy3, 4, entry.correctChoice);
                        Add(entry.Dummy4, 5, entry.correctChoice);
                        break;
                    }
                case 4:
                    {
                        Meaning1 = entry.Dummy1;
                        Meaning2 = entry.Dummy2;
                        Meaning3 = entry.Dummy3;
                        Meaning4 = entry.Meaning;
                        Meaning5 = entry.Dummy4;

                        Add(entry.Dummy1, 1, entry.correctChoice);
                        Add(entry.Dummy2, 2, entry.correctChoice);
                        Add(entry.Dummy3, 3, entry.correctChoice);
                        Add(entry.Meaning, 4, entry.correctChoice);
                        Add(entry.Dummy4, 5, entry.correctChoice);
                        break;
                    }
                case 5:
                default:
                    {
                        Meaning1 = entry.Dummy1;
                        Meaning2 = entry.Dummy2;
                        Meaning3 = entry.Dummy3;
                        Meaning4 = entry.Dummy4;
                        Meaning5 = entry.Meaning;

                        Add(entry.Dummy1, 1, entry.correctChoice);
                        Add(entry.Dummy2, 2, entry.correctChoice);
                        Add(entry.Dummy3, 3, entry.correctChoice);
                        Add(entry.Dummy4, 4, entry.correctChoice);
                        Add(entry.Meaning, 5, entry.correctChoice);
                        break;
                    }
            }

            // Adds two rows with no text and choice numbers 6 and 7. SetAnswer treats 7 as not
            // sure, while 6 is never a correct slot and so counts as incorrect.
            Add(null, 6, 0);
            Add(null, 7, 0);

            UpdateRating();

            Step = Steps.Question;

            return;
        }

        public override void SetAnswer(int choice)
        {
            // Indexes with Rank - 1, so Rank counts from 1 and must still point at the question on
            // screen when this runs.
            BEntry entry = ListTest[Rank - 1] as BEntry;
 
            // Correct is tested first. S becomes 1 for a correct pick, 2 for choice 7 and 3 for
            // anything else, the same values TestEntry maps to blue, gold and red.
            if (choice == entry.correctChoice)
            {
                entry.S = 1;
                Step = Steps.Correct;
            }
            else if (choice == 7)
            {
                entry.S = 2;
                Step = Steps.NotSure;
            }
            else
            {
                entry.S = 3;
                Step = Steps.Incorrect;
            }

            return;
        }
   }
}
