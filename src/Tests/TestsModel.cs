/*
 * Records which test type, "A" or "B", TestsView last started.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolriLix.Tests
{
    public class TestsModel
    {
        public string TestType;

        public TestsModel()
        {
        }
}
}
