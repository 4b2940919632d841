/*
 * Builds a quiz from an HSK word list and tracks progress through it, with every property change
 * raised for data binding. GetList first reads the level's words, taking any saved S, N and T
 * values from App.DicScores. It then orders them by score band with a random jitter and keeps the
 * first Count entries in ListTest, with forms, pinyin and meaning filled in through App.B. Init
 * must run before NextQuestion, which moves the 1-based Rank forward. SetAnswer stores a choice in
 * the current entry's S, and UpdateScoresAsync saves every S when the test ends.
 */
using SolriLix.Contracts;
using SolriLix.Ratings;
using SolriLix.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace SolriLix.Tests
{
	/// <summary>
	/// Base class for tests
	/// </summary>
	public class TestBaseModel : INotifyPropertyChanged
	{

		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged with the given name, and does nothing when no handler is
		/// attached.
		/// </summary>
		protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		#endregion

		#region Properties

		/// <summary>
		/// The as cast leaves this null when Application.Current is not an App, and every later use
		/// of App.DicScores or App.B needs it set.
		/// </summary>
		public App App = Application.Current as App;

		private int m_count = 10;
		public int Count
		{
			get => m_count;
			set { m_count = value; OnPropertyChanged("Count"); }
		}

		public List<TestEntry> ListTest = new List<TestEntry>();

		/// <summary>
		/// Keyed by word and rebuilt on each GetRawList call, so it only holds the S, N and T
		/// values saved at that moment.
		/// </summary>
		private Dictionary<string, TestEntry> m_dictScores = new Dictionary<string, TestEntry>();

		private int m_rank;
		public int Rank
		{
			get => m_rank;
			set { m_rank = value; OnPropertyChanged("Rank"); }
		}

		private Steps m_step;
		public Steps Step
		{
			get => m_step;
			set { m_step = value; OnPropertyChanged("Step"); }
		}

		private string m_refWord;
		public string RefWord
		{
			get => m_refWord;
			set { m_refWord = value; OnPropertyChanged("RefWord"); }
		}

		private string m_rating;
		public string Rating
		{
			get => m_rating;
			set { m_rating = value; OnPropertyChanged("Rating"); }
		}

		private string m_pinyin;

		public string Pinyin
		{
			get => m_pinyin;
			set { m_pinyin = value; OnPropertyChanged("Pinyin"); }
		}

		private string m_description;
		public string Description
		{
			get => m_description;
			set { m_description = value; OnPropertyChanged("Description"); }
		}

		/// <summary>
		/// Used internally to store the list of characters to test
		/// </summary>
		protected List<TestEntry> m_listRaw;

		/// <summary>
		/// Used internally to store the sorted copy of the list of characters to test
		/// </summary>
		public List<TestEntry> ListSorted;

		public TestEntry RefEntry;

		public IChineseDictionary m_cdxTest;
		#endregion

		#region constructor
		public TestBaseModel()
		{
			// Populate description
			Description = Properties.Settings.Default.TestName + " " + Properties.Settings.Default.TestHskLevel;
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Rank is reset to 0 so that the first GetNextEntry call reads ListTest[0].
		/// </summary>
		protected void Init()
		{
			GetList();
			Rank = 0;
		}

		public void UpdateRating()
		{
			// A word with no saved score shows "0" rather than leaving Rating empty.
			if (this.App.DicScores.ContainsKey(RefWord))
			{
				Rating = this.App.DicScores[RefWord].ToString();
			}
			else
			{
				Rating = "0";
			}
		}
		public async Task SetRatingAsync(int rating)
		{
			await RatingsTools.SetRatingAsync(RefWord, rating, true);
		}

		/// <summary>
		/// Get the list of characters to test, including randomization
		/// </summary>
		protected virtual void GetList()
		{
			GetSortedList();

			GetListTest();
		}

		public void GetSortedList()
		{
			GetRawList();

			SortList();
		}

		/// <summary>
		/// Get list of characters to test (step 1)
		/// </summary>
		private void GetRawList()
		{
			// m_cdxTest is reused later by GetListByLevel and GetListTest, so it must be set
			// before either runs.
			m_cdxTest = this.App.B;

			m_dictScores = new Dictionary<string, TestEntry>();

			// Copies each saved rating into a TestEntry so that words read from the level list can
			// inherit their earlier S, N and T.
			foreach (KeyValuePair<string, RatingsItem> kvp in this.App.DicScores)
			{
				string strRefWord = kvp.Key;
				RatingsItem item = kvp.Value;
				TestEntry te = new TestEntry(
					item.S,
					item.N,
					item.T);

				m_dictScores[strRefWord] = te;
			}

			m_listRaw = new List<TestEntry>();

			GetListByLevel(Properties.Settings.Default.TestHskLevel);
		}

		/// <summary>
		/// Get characters to test for the given HSK level
		/// </summary>
		private void GetListByLevel(int level)
		{
			ITestDictionary hskDictionary = (m_cdxTest as ITestDictionary);
			hskDictionary.OpenHsk(level, Properties.Settings.Default.IsTraditionalTests);

			string strLine;
			// Each line is a word, a tab, then whitespace-separated tokens, and the first token is
			// skipped. For example, a tail of "x 1A 2F" gives the ids 26 and 47.
			while ((strLine = hskDictionary.ReadHsk()) != null)
			{
				// A line without a tab makes Substring(0, -1) throw, and a token that is not hex
				// makes Convert throw. The catch drops either kind of line and goes on reading.
				try
				{
					int idx = strLine.IndexOf('\t');
					string word = strLine.Substring(0, idx);
					string strIds = strLine.Substring(idx + 1);
					{
						string[] ids = strLine.Substring(idx + 1).Split();
						int n = ids.Length - 1;
						int[] idslist = new int[n];
						for (int i = 0; i < n; i++)
						{
							idslist[i] = Convert.ToInt32(ids[i + 1], 16);
						}

						TestEntry entry = new TestEntry(word, strIds, idslist);
						// Saved values replace those the constructor gave, which lets a word keep
						// its score band across tests.
						if (m_dictScores.ContainsKey(word))
						{
							TestEntry oldEntry = m_dictScores[word];
							entry.S = oldEntry.S;
							entry.N = oldEntry.N;
							entry.T = oldEntry.T;
						}
						m_listRaw.Add(entry);
					}
				}
				catch
				{
					continue;
				}
			}
			// CloseHsk is reached only after ReadHsk returns null, so it runs only when the loop
			// ends normally.
			hskDictionary.CloseHsk();
		}

		/// <summary>
		/// Sort list of characters to test (step 2)
		/// </summary>
		private void SortList()
		{
			// Initialize random sorting seed
			Random rnd = new Random(DateTime.Now.Second);

			// Adds each character's code plus a random 0 to 99 to Sort, then keeps Sort % 100 as
			// the jitter. For example, starting from 0, a one-character word with code 20013 and a
			// draw of 7 gives 20020, which leaves 20.
			foreach (TestEntry entry in m_listRaw)
			{
				string str = entry.Chinese;
				int nlen = str.Length;
				for (int i = 0; i < nlen; i++)
				{
					entry.Sort += str[i] + rnd.Next(0, 100);
				}
				entry.Sort %= 100;
			}

			// Adding 100, 200 or 300 puts each S value in a band above the under-100 jitter, so
			// the band decides the order before N and T do. Order 1 ranks S=3, then 2, then 0,
			// then the rest. Order 2 ranks 2, 1, 0, then the rest. The default ranks 1, 0, 2, then
			// the rest.
			switch (Properties.Settings.Default.TestOrder)
			{
				case 1:
					foreach (TestEntry entry in m_listRaw)
					{
						switch (entry.S)
						{
							case 2:
								entry.Sort += 100;
								break;
							case 0:
								entry.Sort += 200;
								break;
							case 3:
								break;
							default:
								entry.Sort += 300;
								break;
						}
					}
					ListSorted = m_listRaw.OrderBy(x => x.Sort).ThenBy(x => x.N).ThenBy(x => x.T).ToList();
					break;

				case 2:
					foreach (TestEntry entry in m_listRaw)
					{
						switch (entry.S)
						{
							case 0:
								entry.Sort += 200;
								break;
							case 1:
								entry.Sort += 100;
								break;
							case 2:
								break;
							default:
								entry.Sort += 300;
								break;
						}
					}
					ListSorted = m_listRaw.OrderBy(x => x.Sort).ThenBy(x => x.N).ThenBy(x => x.T).ToList();
					break;

				case 3:
					// Sorts by T first, with the unbanded jitter and then N as tie-breakers.
					ListSorted = m_listRaw.OrderBy(x => x.T).ThenBy(x => x.Sort).ThenBy(x => x.N).ToList();
					break;

				case 4:
					// Sorts by T alone, from largest to smallest.
					ListSorted = m_listRaw.OrderByDescending(x => x.T).ToList();
					break;

				default: // default sorting
					foreach (TestEntry entry in m_listRaw)
					{
						switch (entry.S)
						{
							case 0:
								entry.Sort += 100;
								break;
							case 2:
								entry.Sort += 200;
								break;
							case 1:
								break;
							default:
								entry.Sort += 300;
								break;
						}
					}
					ListSorted = m_listRaw.OrderBy(x => x.Sort).ThenBy(x => x.N).ThenBy(x => x.T).ToList();
					break;
			}

			// Count is capped at the list size so that GetListTest never reads past the end of
			// ListSorted.
			Count = Properties.Settings.Default.TestCount;
			if (ListSorted.Count < Count)
			{
				Count = ListSorted.Count;
			}
		}


		/// <summary>
		/// Each of the first Count entries needs at least one id after the skipped token, because
		/// only idslist[0] gives its Traditional and Simplified forms.
		/// </summary>
		protected virtual void GetListTest()
		{
			for (int counter = 0; counter < Count; counter++)
			{
				TestEntry entry = ListSorted[counter];
				string[] ids = entry.Ids.Split();
				int n = ids.Length - 1;
				int[] idslist = new int[n];
				for (int i = 0; i < n; i++)
				{
					idslist[i] = Convert.ToInt32(ids[i + 1], 16);
				}
				IndexEntry ie = new IndexEntry();
				ie.GetEntry(m_cdxTest, idslist[0]);

				entry.Traditional = ie.Traditional;
				entry.Simplified = ie.Simplified;

				// Get Pinyin
				// Get meaning
				entry.Pinyin = GetPinyin(entry.Ids);
				entry.Meaning = GetMeaning(entry.Ids);

				ListTest.Add(entry);
			}
		}

		/// <summary>
		/// Every id after the first token is looked up, and ids that GetIndexEntry does not find
		/// are skipped. The pinyin is joined with ", ", and the result is null when no id is found.
		/// </summary>
		protected string GetPinyin(string ids)
		{
			string result = null;

			var list = ids.Split();
			bool first = true;
			foreach (string strId in list)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					var idx = Convert.ToInt32(strId, 16);
					IndexEntry ie = new IndexEntry();
					if (App.B.GetIndexEntry(idx, ie))
					{
						if (result != null)
						{
							result += ", ";
						}
						result += ie.Pinyin;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Works the same way as GetPinyin, but joins the meanings with newlines.
		/// </summary>
		protected string GetMeaning(string ids)
		{
			string result = null;

			var list = ids.Split();
			bool first = true;
			foreach (string strId in list)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					var idx = Convert.ToInt32(strId, 16);
					IndexEntry ie = new IndexEntry();
					if (App.B.GetIndexEntry(idx, ie))
					{
						if (result != null)
						{
							result += "\n";
						}
						result += ie.Meaning;
					}
				}
			}
			return result;
		}

		public virtual void NextQuestion()
		{
			GetNextEntry();
			Step = Steps.Question;
		}

		/// <summary>
		/// Rank is 1-based, so the answer goes to the entry most recently returned by GetNextEntry.
		/// </summary>
		public virtual void SetAnswer(int choice)
		{
			ListTest[Rank - 1].S = choice;
		}

		#endregion

		#region Protected fonctions

		/// <summary>
		/// Get next entry from tests entries
		/// </summary>
		/// <returns></returns>
		protected TestEntry GetNextEntry()
		{
			// Only an empty list returns null. Rank is not checked against ListTest.Count, so
			// callers must stop after Count questions.
			if (ListTest.Count == 0)
			{
				return null; // No more entry left
			}

			Rank++;

			RefEntry = ListTest[Rank - 1];

			RefWord = RefEntry.Chinese;

			Pinyin = RefEntry.Pinyin;

			return RefEntry;
		}

		/// <summary>
		/// After completing exercice, update scores
		/// </summary>
		public async Task UpdateScoresAsync()
		{
			// Each entry's S is saved one at a time in list order, and the report is refreshed
			// only after all saves finish.
			foreach (TestEntry item in ListTest)
			{
				await RatingsTools.SetScoreAsync(item.Chinese, item.S);
			}

			Report.ReportTools.UpdateScores();
		}
		#endregion
	}
}
