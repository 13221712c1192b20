/*
 * Static unit helpers: Celsius to Fahrenheit, and a numeric string times 1000, with null giving 0.
 */
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public static class Conversions
    {
        public static double CelsiusToFahrenheit(double celsius) => (celsius * 9.0 / 5.0) + 32.0;

        // Converting Kg to grams.
        public static float ToGrams(string value) => value is null ? 0f : float.Parse(value) * 1000f;
    }
}
