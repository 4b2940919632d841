/*
 * A document run that holds one character and its index in the parsed text, and shows a hand
 * cursor so it reads as clickable.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SolriLix.Parse
{
    // Run classed use by the FlowDocument
    public class Hanzi : Run
    {
        public Hanzi( string sChar, int position )
        {
            Text   = sChar;
            Position = position;

            Cursor = Cursors.Hand;
        }

        public int      Position;
    }
}
