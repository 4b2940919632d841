/*
 * Declares the asynchronous version check that dictionary plugins provide.
 */
using System.Threading.Tasks;

namespace SolriLix.Dictionaries
{
    public interface IChineseDictionaryPlugin
    {
        Task CheckVersionAsync();
    }
}
