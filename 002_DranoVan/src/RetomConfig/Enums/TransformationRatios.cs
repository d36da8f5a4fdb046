/*
 * Ratio constants stored as doubles: CT_1_5 is 5 and CT_10_1 is 0.1.
 */
namespace DranoVan.RetomConfig.Enums
{
    public struct Ret10CTEnum
    {
        public const double CT_1_5 = 5d;
        public const double CT_1_10 = 10d;
        public const double CT_10_1 = 0.1;
    }

    public struct RetTNCTEnum
    {
        /// <summary>
        /// 0.57735 is 1 divided by the square root of 3, and 1.73205 is the square root of 3.
        /// </summary>
        public const double CT_SQRT3_1 = 0.5773502691896257;
        public const double CT_1_1 = 1d;
        public const double CT_1_SQRT3 = 1.7320508075688772;
        public const double CT_1_5 = 5d;
    }
}
