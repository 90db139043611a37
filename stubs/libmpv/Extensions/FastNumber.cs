// Stand-in for libmpv's number helpers.
using System.Globalization;

namespace libmpv.Extensions
{
    public static class FastNumber
    {
        public static int ParseInt(string s)
        {
            int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v);
            return v;
        }

        public static int Ceiling(int dividend, int divisor)
        {
            if (divisor == 0) return 0;
            return (dividend + divisor - 1) / divisor;
        }
    }
}
