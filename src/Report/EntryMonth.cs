/*
 * An EntryBase for one month's saved report. The private constructor makes callers use Create,
 * which loads the stored percentages through UpdateEntry right away.
 */
using System;
using System.Windows;

namespace SolriLix.Report
{
	public class EntryMonth : EntryBase
	{
        public DateTime Period { get; set; }

        public static EntryMonth Create(int Level, DateTime Period, string FullPath, bool IsGrade)
        {
            EntryMonth e = new EntryMonth(Level, Period, FullPath, IsGrade);
            e.UpdateEntry();
            return e;
        }

        private EntryMonth(int Level, DateTime Period, string FullPath, bool IsGrade)
            : base(Level, FullPath, IsGrade)
        {
            this.Period = Period;
        }
	}
}
