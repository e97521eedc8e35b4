/*
 * Named frame rate constants in frames per second, from 8 to 60, including fractional broadcast
 * rates.
 */
namespace SelleVan.EditingUI
{
    public static class PredefinedFrameRates
    {
        public const double Type_8 = 8.0;
        public const double Type_12 = 12.0;
        public const double Type_15 = 15.0;
        public const double Type_20 = 20.0;
        /// <summary>
        /// Type_23_97 holds 23.976, so its name drops the last digit of the value.
        /// </summary>
        public const double Type_23_97 = 23.976;
        public const double Type_24 = 24.0;
        public const double Type_25 = 25.0;
        public const double Type_29_97 = 29.97;
        public const double Type_30 = 30.00;
        public const double Type_50 = 50.00;
        public const double Type_59_94 = 59.94;
        public const double Type_60 = 60.00;
    }
}
