/*
 * An EntryBase for the current report file of one level, plus its monthly history, all loaded at
 * creation through Create.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SolriLix.Report
{
    public class EntryReport : EntryBase
    {
        public List<EntryMonth> Months { get; set; }

        public static EntryReport Create(int Level, bool IsGrade)
        {
            EntryReport e = new EntryReport(Level, IsGrade);
            e.UpdateEntry();
            return e;
        }

        private EntryReport(int Level, bool IsGrade)
            : base(Level, null, IsGrade)
        {
            // FullPath is set here, before Create calls UpdateEntry, which reads it.
            FullPath = (Application.Current as App).AppData + "\\scores\\report\\current.xml";
            Months = new List<EntryMonth>();
            // Starting twelve months back, the loop runs 13 times, so Months runs oldest first up
            // to the current month, with one file path per month.
            DateTime Time = DateTime.Now.AddMonths(-12);
            for (int i = 0; i <= 12; i++)
            {
                EntryMonth entry = EntryMonth.Create(Level, Time, ReportTools.GetPath(Time), IsGrade);
                Months.Add(entry);
                Time = Time.AddMonths(1);
            }
        }
    }
}
