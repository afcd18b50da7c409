/*
 * Stateless linear conversions between Celsius and Fahrenheit, usable in any order.
 */
namespace CyroFen
{
    partial class frmPCInterface
    {
        // Functions to convert Fahrenheit / Celsius
        private static class ConvertTemp
        {
            public static double ConvertCelsiusToFahrenheit(double c)
            {
                return 1.8 * c + 32;
            }

            public static double ConvertFahrenheitToCelsius(double f)
            {
                // Writing 5.0 / 9.0 keeps the division in double; integer 5 / 9 would be 0.
                return (5.0 / 9.0) * (f - 32);
            }
        }
    }
}
