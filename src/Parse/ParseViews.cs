/*
 * Selects how parse results are shown: none, as text, or as a list.
 */
namespace SolriLix.Parse
{
    public enum ParseViews
    {
        None,
        Text,
        List,
    }
}
