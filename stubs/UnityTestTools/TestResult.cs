// Stands in for Unity Test Tools' TestResult (UnityTest): the result of one integration test, as the test runner's
// callbacks (ITestRunnerCallback) pass it. Only its name is used.
namespace UnityTest
{
    /// <summary>
    /// Empty in this stub, whereas Unity Test Tools' TestResult carries the test's name and
    /// outcome.
    /// </summary>
    public class TestResult
    {
    }
}
