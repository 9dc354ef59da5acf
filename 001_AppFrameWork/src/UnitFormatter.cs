/*
 * Turns a value into display text with a unit symbol added. FormatValue is an extension method
 * that works on any type. It asks GetSymbolForAnUnit for the symbol of a Measurement_Unit and
 * joins the value and the symbol with one space. A unit that has no symbol in the switch gets an
 * empty string, and FormatValue takes that to mean no unit and returns the value alone.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace AppFrameWork {
    public static class UnitFormatter {
        /// <summary>
        /// For example, 3.5 with MilliVolt gives "3.5 mV", and 3.5 with a unit that has no case
        /// gives "3.5"; when T is a non-nullable value type, the null check below can never match.
        /// </summary>
        public static string FormatValue<T>(this T value, global::AppFrameWork.Measurement_Unit key) {
            // A null value gives an empty string, not the unit symbol on its own.
            if (value == null) return string.Empty;
            string unitSymbol = GetSymbolForAnUnit(key); // Get the unit symbol based on the Measurement_Unit

            if (!string.IsNullOrEmpty(unitSymbol)) {
                // String interpolation formats the value with the current culture, so decimal
                // separators follow the thread's culture settings.
                return $"{value} {unitSymbol}";  // Format value with unit symbol using "value unit" format
            }
            return value.ToString(); // Return the value as a string without unit if key is not found
        }

        /// <summary>
        /// Helper function to get the unit symbol based on the Measurement_Unit enum.
        /// </summary>
        public static string GetSymbolForAnUnit(Measurement_Unit measurementUnit) {
            string measurementUnitString = string.Empty;

            try {
                switch (measurementUnit) {
                    case Measurement_Unit.Second:
                        measurementUnitString = "s";
                        break;
                    case Measurement_Unit.MilliSec:
                        measurementUnitString = "ms";
                        break;
                    case Measurement_Unit.Watt:
                        measurementUnitString = "W";
                        break;
                    case Measurement_Unit.Volt:
                        measurementUnitString = "V";
                        break;
                    case Measurement_Unit.Amps:
                        measurementUnitString = "A";
                        break;
                    case Measurement_Unit.Decibel:
                        measurementUnitString = "dB";
                        break;
                    case Measurement_Unit.Hz:
                        measurementUnitString = "Hz";
                        break;
                    case Measurement_Unit.UnitInterval:
                        measurementUnitString = "UI";
                        break;
                    case Measurement_Unit.KiloHertz:
                        measurementUnitString = "kHz";
                        break;
                    case Measurement_Unit.MilliVolt:
                        measurementUnitString = "mV";
                        break;
                    case Measurement_Unit.Degree:
                        // Degree and degC differ only by the trailing C, and Ohm uses the Greek
                        // capital omega, so the display font must contain these non-ASCII
                        // characters.
                        measurementUnitString = "°";
                        break;
                    case Measurement_Unit.Percentage:
                        measurementUnitString = "%";
                        break;
                    case Measurement_Unit.Ohm:
                        measurementUnitString = "Ω";
                        break;
                    case Measurement_Unit.degC:
                        measurementUnitString = "°C";
                        break;
                    case Measurement_Unit.MilliWatt:
                        measurementUnitString = "mW";
                        break;
                    // Any enum value without a case, including an integer cast to
                    // Measurement_Unit, ends up here, and FormatValue then leaves the unit out.
                    default:
                        measurementUnitString = "";
                        break;
                }
            } catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return measurementUnitString;
        }
    }
}
