/*
 * Shared Scienmetic instances built from common double values: e, ten, one, two and zero, for
 * reuse instead of repeated construction.
 */
namespace GameUtils
{
    public static class SciConst
    {
        public static readonly Scienmetic E = new Scienmetic(System.Math.E);
        public static readonly Scienmetic TEN = new Scienmetic(10.0);

        public static readonly Scienmetic _1 = new Scienmetic(1.0);
        public static readonly Scienmetic _2 = new Scienmetic(2.0);

        public static readonly Scienmetic Zero = new Scienmetic(0.0);
    }
}
