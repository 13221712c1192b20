/*
 * Converts weights, heights and temperatures between metric and US units, and computes body
 * surface area and body mass index. It also trims numeric strings for display. Weight is converted
 * through ounces at 16 per pound, and height through inches at 12 per foot. The string overloads
 * check their input with isNumber and leave 0 when it does not parse, then pass the number to the
 * double overloads. All members are static and keep no state.
 */
using System;

namespace cyviRix.FrameworkBO.Util
{
    public static class MetricConversions
    {
        public const double inchToCM = 2.540;
        public const decimal mlToDropConst = 0.05M;
        public const decimal mlToTeaspoonConst = 4.92892159M;
        public const decimal mlToTablespoonConst = 14.7867648M;
        public const decimal mlToOzConst = 29.57M;
		public const double poundToKg = 0.45359237;
        /// <summary>
        /// Sixteen of these equal poundToKg to within rounding, so converting through ounces agrees
        /// with the pound constant.
        /// </summary>
        public const double ounceToKg = 0.0283495231;
		
        /// <summary>
        /// Example: 2 lb 8 oz is 40 oz, which is about 1.134 kg.
        /// </summary>
        public static double ConvertToMetricWeight(double stdlb, double stdoz)
        {
            //stdlb is converted to ounces and added to stdoz
            return (stdlb * 16 + stdoz) * MetricConversions.ounceToKg;
        }

        public static void ConvertToStandardWeight(double dblValue, out double stdlb, out double stdoz)
        {
            stdlb = 0;
            stdoz = 0;
            double dblVal = dblValue / MetricConversions.ounceToKg;

            // The cast truncates the ounce total before integer division, so stdlb holds whole
            // pounds, while stdoz keeps the remainder with its fraction. Example: 1.2 kg is about
            // 42.329 oz, giving 2 lb and about 10.329 oz.
            stdlb = (int)(dblVal) / 16;
            stdoz = dblVal % 16;

            // Tiny floating-point remainders are forced to 0, and so is any negative remainder
            // that comes from negative input.
            if (stdoz < 0.0001)
            {
                stdoz = 0.0;
            }
        }
        
        /// <summary>
        /// Returns fractional pounds rather than a pound and ounce split, so 0.45359237 kg gives
        /// about 1.
        /// </summary>
        public static double ConvertToStandardWeight(double kg)
        {
            return kg / MetricConversions.ounceToKg / 16;
        }


        public static void ConvertToStandardWeight(string dblValue, out double stdlb, out double stdoz)
        {
            stdlb = 0;
            stdoz = 0;
            // Empty text gives 0 lb 0 oz; text that doesn't parse returns early with both outputs
            // still 0.
            dblValue = dblValue == "" ? "0" : dblValue;

            if (!isNumber(dblValue)) return;
            double dblVal = System.Convert.ToDouble(dblValue);

            ConvertToStandardWeight(dblVal, out stdlb, out stdoz);

        }

        public static double ConverToMetricHeight(double stdft, double stdin)
        {
            return (stdft * 12 + stdin) * inchToCM;
        }

        public static void ConvertToStandardHeight(double dblValue, out double stdft, out double stdin)
        {
            stdft = 0;
            stdin = 0;
            double dblVal = dblValue / inchToCM;

            // Example: 180 cm is about 70.866 in, giving 5 ft and 10.866 in.
            stdft = (int)(dblVal) / 12;
            stdin = dblVal % 12;
            
            // Inches are rounded to three decimals before the zero check; the weight split does no
            // such rounding.
            stdin = System.Math.Round(stdin,3);
            if (stdin < 0.0001)
            {
                stdin = 0.0;
            }
        }


        public static double ConvertToStandardHeight(double cm)
        {
            // Returns total inches, not a feet and inches split.
            return cm / inchToCM;
        }
        public static void ConvertToStandardHeight(string dblValue, out double stdft, out double stdin)
        {
            stdft = 0;
            stdin = 0;
            dblValue = dblValue == "" ? "0" : dblValue;

            if (!isNumber(dblValue)) return;
            double dblVal = System.Convert.ToDouble(dblValue);

            ConvertToStandardHeight(dblVal, out stdft, out stdin);

        }

        /// <param name="dblValue">cm</param>
        public static double ConvertToStandardInches(double dblValue)
        {
            return dblValue / inchToCM;
        }

        /// <param name="dblValue">cm</param>
        public static double ConvertToStandardInches(string dblValue)
        {
            // Empty text fails the parse check here, so it returns 0 before the replacement below.
            if (!isNumber(dblValue))
            {
                return 0;
            }
            dblValue = dblValue == "" ? "0" : dblValue;

            return MetricConversions.ConvertToStandardInches(Convert.ToDouble(dblValue));
        }
        
        
        /// <summary>
        /// Convert from Fahrenheit to Celsius 
        /// </summary>
        public static double ConvertToCelsius(double dblValue)
        {
            // Casting 9 to double keeps the division from being integer division, which would make
            // 5/9 equal 0. Example: 212 °F gives 100 °C.
            double dCelsius= (dblValue - 32) * (5 / (double)9);
            return dCelsius;
        }

        /// <summary>
        /// Convert from Fahrenheit to Celsius 
        /// </summary>
        public static double ConvertToCelsius(string dblValue)
        {
            if (!isNumber(dblValue))
            {
                return 0;
            }

            return ConvertToCelsius(System.Convert.ToDouble(dblValue));
        }
        

        /// <summary>
        /// Convertion Celsius to Fahrenheit
        /// </summary>
        public static double ConvertToFahrenheit(double dblValue)
        {
            return  ((double)1.8 * dblValue) + 32;
        }

        /// <summary>
        /// Convertion Celsius to Fahrenheit
        /// </summary>
        public static double ConvertToFahrenheit(string dblValue)
        {
            // The exact text "0" returns 0 rather than 32, while other spellings of zero such as
            // "0.0" still give 32.
            if (!isNumber(dblValue) || dblValue == "0")
            {
                return 0;
            }

            return ConvertToFahrenheit(System.Convert.ToDouble(dblValue));
        }

        public static bool isNumber(string strValue)
        {
             
            double number = 0;

            // Only whether the parse succeeds matters; the parsed value is thrown away. Parsing
            // follows the current culture.
            return Double.TryParse(strValue, out number);
        }

        /// <summary>
        /// this is for text that's to be displayed, not to be saved; cuts the value to two decimals
        /// </summary>
        public static string TruncateDoubles(string dblvalue)
        {
            string val = dblvalue;
            if (dblvalue == "") return "";
            // Strings of five characters or fewer come back unchanged. Longer ones that contain a
            // point are cut two digits after it, with no rounding: "3.14159" becomes "3.14", and
            // "12345.6" stays whole because of Math.Min.
            if (dblvalue.Length > 5)
            {
                int pos = dblvalue.IndexOf('.');
                if(pos!=-1)
                    val = dblvalue.Substring(0, Math.Min(pos + 3, dblvalue.Length));
            }
            return val;
        }


        public static string RemoveTrailingZeros(string NumericValue)
        {
            string NumericCleaned = "";

            if (NumericValue != "")
            {
                NumericCleaned = NumericValue;
                    //Check for a decimal point in the Numeric
                    if (NumericValue.IndexOf(".") != -1)
                    {
                        //Extract trailing zeros as long as we don't hit the decimal point
                        for (int Loop = NumericValue.Length - 1; Loop > NumericValue.IndexOf("."); Loop--)
                        {
                            // The loop walks back from the end while it finds zeros, keeping the
                            // text before each zero. Example: "12.500" becomes "12.5", and
                            // "12.000" becomes "12." before the trailing point is dropped to give
                            // "12". Text without a point comes back unchanged.
                            if (NumericValue[Loop] != '0')
                                break;
                            NumericCleaned = NumericValue.Substring(0, Loop);
                        }
                        //The gory end where entire is zero for decimal section
                        //Remove the decimal point also from result
                        if (NumericCleaned.IndexOf(".") == NumericCleaned.Length - 1)
                            NumericCleaned = NumericCleaned.Substring(0, NumericCleaned.Length - 1);
                    }

            
            }
            return NumericCleaned;
        }

        public static double BodySurfaceArea(double centimeter, double kilogram)
        {
            // Takes height in centimetres and weight in kilograms and returns square metres.
            // Example: 180 cm and 80 kg give about 2.0.
            return 0.007184 * Math.Pow(centimeter, 0.725) * Math.Pow(kilogram, 0.425);
        }

        public static double BodyMassIndex(double centimeter, double kilogram)
        {
            double dRet = 0;
            // A zero height or weight returns 0 instead of dividing by zero; centimetres are
            // turned into metres first. Example: 180 cm and 81 kg give 81 / 3.24 = 25.
            if (kilogram != 0 && centimeter != 0)
                dRet = kilogram / System.Math.Pow(centimeter / 100, 2);
            return dRet;  
        }
    }


}
