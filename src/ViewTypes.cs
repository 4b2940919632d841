/*
 * Names the main views the program can switch between.
 */
namespace SolriLix
{
    public enum ViewTypes
    {
        Parse, // 0

        EditTracks, // 1

        Monier, // 2
    }
}
