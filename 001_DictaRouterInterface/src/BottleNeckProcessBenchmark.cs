/*
 * Declares an empty benchmark class with only a parameterless constructor.
 */
namespace DictaRouterInterface
{
    class BottleNeckProcessBenchmark
    {
        public BottleNeckProcessBenchmark()
        {
        }
    }
}
