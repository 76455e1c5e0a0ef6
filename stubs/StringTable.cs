/*
 * Stand-in for the library's hidden string table, compiled into the library. It decodes nothing:
 * key N gives "[N]". Where a caller fills one table string into another, the stand-in keeps that
 * shape so the data passes through: the templates 98 and 7590 end with "[478]", the placeholder
 * their callers replace; the HTML-format header 4860 holds the placeholders 5528, 5558, 5580 and
 * 5602; and 5550, the number format for those four, gives six digits, as wide as each
 * placeholder, so the header keeps its length while they are filled.
 */
namespace Resources2
{
    internal static class StringTable
    {
        public static string PxGSRWnSo8(int key)
        {
            switch (key)
            {
                case 98:
                case 7590:
                    return "[" + key + "][478]";
                case 4860:
                    return "[4860][5528][5558][5580][5602]";
                case 5550:
                    return "000000";
                default:
                    return "[" + key + "]";
            }
        }
    }
}
