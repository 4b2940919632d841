/*
 * Callbacks a media frame receives when tracks change or media opens.
 */
namespace SolriLix.Media
{
    public interface IMediaFrame
    {
        void Media_TracksChanged();

        void Media_Opened();
    }
}
