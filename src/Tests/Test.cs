/*
 * Defines the test phases, the states a single question step can reach, and a test interface
 * exposing a count.
 */
namespace SolriLix.Tests
{
    public enum Phases
    {
        None,

        Questions,

        Result,
    }

    public enum Steps
    {
        Question,
        Revealed,
        Correct,
        Incorrect,
        NotSure,
    }
    
    interface ITest
    {
        int Count { get; }
    }
}
