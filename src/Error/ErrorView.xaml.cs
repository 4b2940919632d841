using System;
using System.Windows.Controls;

namespace SolriLix.Error
{
    /// <summary>
    /// Shows the last error: the message of the failed task, the exception and where it was
    /// thrown.
    /// </summary>
    public partial class ErrorView : UserControl
    {
        public ErrorView()
        {
            InitializeComponent();
        }

        public void SetError(Exception x, string msg)
        {
            Message.Text = msg;
            ErrorMessage.Text = x.Message;
            Details.Text = x.ToString();
        }
    }
}
