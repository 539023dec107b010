/*
 * A pair of integer bounds, lower and upper, stored as passed.
 */
namespace SolbeTec.Resources
{
    public struct FontRange
    {
        public int lower;
        public int upper;

        public FontRange(int lower, int upper)
        {
            this.lower = lower;
            this.upper = upper;
        }
    }
}
