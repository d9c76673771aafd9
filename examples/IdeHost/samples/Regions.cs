/*
 * Doubles an integer in one static helper, Twice, of Sample.
 */
namespace Regions
{
    public static class Sample
    {
        // Helpers
        public static int Twice(int X)
        {
            return 2 * X;
        }
    }
}
