using System;
using System.Linq;
using System.Globalization;

namespace EVTADOR.VIRTUi.Scale
{
    /// <summary>
    /// Provides a snapshot of the status and weight at a given point
    /// </summary>
    public class WeightSnapshot
    {
        /// <summary>
        /// Each setter returns early when the value is unchanged; no change notification is raised
        /// either way.
        /// </summary>
        private string m_diagnosticState;
        private string m_displayWeight;
        private bool m_isCenterOfZero;
        private bool m_isEmulated;
        private bool m_isInvalid;
        private bool m_isOverload;
        private bool m_isStable;
        private bool m_isWarmup;
        /// <summary>
        /// Unit conversions below call ToUpper or ToLower on m_unitsString, so reading them before
        /// UnitsString is set throws a NullReferenceException.
        /// </summary>
        private int m_scaleNumber; // This is the 0 based array index of the scale.
        private string m_tareDisplayWeight;
        private string m_unitsString;
        private WeighMode m_weighMode;

        /// <summary>
        /// The current diagnostic state of the scale.
        /// </summary>
        public string DiagnosticState
        {
            get { return m_diagnosticState; }
            set 
            {
                if (m_diagnosticState == value) return;

                m_diagnosticState = value;
            }
        }

        /// <summary>
        /// The display weight of the scale.
        /// </summary>
        public string DisplayWeight
        {
            get { return m_displayWeight; }
            set 
            {
                if (m_displayWeight == value) return;

                m_displayWeight = value;
            }
        }

        /// <summary>
        /// Gets the streamable version of the units.
        /// </summary>
        /// <value>The extended streamable units string.</value>
        public string ExtendedStreamableUnitsString
        {
            get 
            {
                // Always two characters wide: unknown, blank or unmapped codes give two spaces,
                // and one-letter results are padded with a space, so "M" gives "T ".
                string unitString = "  ";

                // Only single-letter codes are matched; any longer string falls through to the
                // two-space default.
                switch (m_unitsString.ToUpper())
                {
                    case "L":
                        unitString = "LB";
                        break;
                    case "K":
                        unitString = "KG";
                        break;
                    case "T":
                        unitString = "TN";
                        break;
                    case "M":
                        unitString = "T ";
                        break;
                    case "G":
                        unitString = "G ";
                        break;
                    case "O":
                        unitString = "OZ";
                        break;
                    case "R":
                        unitString = "GR";
                        break;
                    case " ":
                        break;
                    default:
                        break;
                }

                return unitString; 
            }
        }

        /// <summary>
        /// Gets the gross weight.
        /// </summary>
        /// <value>The gross weight.</value>
        public decimal GrossWeight
        {
            get 
            {
                // In net mode, gross is displayed weight plus tare; for example 12.5 net with 2.5
                // tare gives 15.0. If either text fails to parse, the sum is the decimal.MinValue
                // marker itself.
                return m_weighMode == WeighMode.Gross ? Weight
                    : Weight == decimal.MinValue || TareWeight == decimal.MinValue ? decimal.MinValue : Weight + TareWeight;
            }
        }

        /// <summary>
        /// Gets the iQube streamable version of the units.
        /// </summary>
        /// <value>The iQube streamable units string.</value>
        public String iQubeDiagnosticStreamableUnitsString
        {
            get
            {
                // Lowercases the raw code instead of mapping it, so "K" becomes "k" while
                // PrintableUnitsString gives "kg".
                return m_unitsString.ToLower() ;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is center of zero.
        /// </summary>
        /// <value><c>true</c> if this instance is center of zero; otherwise, <c>false</c>.</value>
        public bool IsCenterOfZero
        {
            get { return m_isCenterOfZero; }
            set
            {
                if (m_isCenterOfZero == value) return;

                m_isCenterOfZero = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is warmup.
        /// </summary>
        /// <value><c>true</c> if this instance is warmup; otherwise, <c>false</c>.</value>
        public bool IsWarmup
        {
            get { return m_isWarmup; }
            set
            {
                if (m_isWarmup == value) return;

                m_isWarmup = value;
            }
        }

        /// <summary>
        /// Used to identify if the weight was from an actual scale, or
        /// found from a stored test weigh.
        /// </summary>
        public bool IsEmulated
        {
            get { return m_isEmulated; }
            set 
            {
                if (m_isEmulated == value) return;

                m_isEmulated = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is invalid.
        /// </summary>
        /// <value><c>true</c> if this instance is invalid; otherwise, <c>false</c>.</value>
        public bool IsInvalid
        {
            get { return m_isInvalid; }
            set
            {
                if (m_isInvalid == value) return;

                m_isInvalid = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is overload.
        /// </summary>
        /// <value><c>true</c> if this instance is overload; otherwise, <c>false</c>.</value>
        public bool IsOverload
        {
            get { return m_isOverload; }
            set 
            {
                if (m_isOverload == value) return;

                m_isOverload = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is stable.
        /// </summary>
        /// <value><c>true</c> if this instance is stable; otherwise, <c>false</c>.</value>
        public bool IsStable
        {
            get { return m_isStable; }
            set 
            {
                if (m_isStable == value) return;

                m_isStable = value;
            }
        }

        /// <summary>
        /// Gets the net weight.
        /// </summary>
        /// <value>The net weight.</value>
        public decimal NetWeight
        {
            get
            {
                // In gross mode, net is weight minus tare; for example 15.0 gross with 2.5 tare
                // gives 12.5. If either text fails to parse, the difference is the
                // decimal.MinValue marker itself.
                return m_weighMode == WeighMode.Net ? Weight
                    : Weight == decimal.MinValue || TareWeight == decimal.MinValue ? decimal.MinValue : Weight - TareWeight;
            }
        }

        /// <summary>
        /// Gets the printable version of the units.  (e.g. 'lb', 'kg')
        /// </summary>
        /// <value>The printable units string.</value>
        public string PrintableUnitsString
        {
            get 
            {
                // Unknown or blank codes print as an empty string, so the weight is printed with
                // no unit text.
                string unitString = "";

                switch (m_unitsString.ToUpper())
                {
                    case "L":
                        unitString = "lb";
                        break;
                    case "K":
                        unitString = "kg";
                        break;
                    case "T":
                        unitString = "tn";
                        break;
                    case "M":
                        unitString = "t";
                        break;
                    case "G":
                        unitString = "g";
                        break;
                    case "O":
                        unitString = "oz";
                        break;
                    case "R":
                        unitString = "gr";
                        break;
                    case " ":
                        break;
                    default:
                        break;
                }

                return unitString; 
            }
        }

        /// <summary>
        /// The scale's position (zero based)
        /// </summary>
        public int ScaleNumber
        {
            get { return m_scaleNumber; }
            set 
            {
                if (m_scaleNumber == value) return;

                m_scaleNumber = value;
            }
        }

        /// <summary>
        /// Gets the streamable version of the units.
        /// </summary>
        /// <value>The streamable units string.</value>
        public string StreamableUnitsString
        {
            get 
            {
                // One character wide. "T" maps to a blank and "M" maps to "T", and both "G" and
                // "R" map to "G", so this conversion cannot be reversed.
                string unitString = " ";

                switch (m_unitsString.ToUpper())
                {
                    case "L":
                        unitString = "L";
                        break;
                    case "K":
                        unitString = "K";
                        break;
                    case "T":
                        unitString = " ";
                        break;
                    case "M":
                        unitString = "T";
                        break;
                    case "G":
                        unitString = "G";
                        break;
                    case "O":
                        unitString = "O";
                        break;
                    case "R":
                        unitString = "G";
                        break;
                    case " ":
                        break;
                    default:
                        break;
                }

                return unitString; 
            }
        }

        /// <summary>
        /// The display tare weight of the scale.
        /// </summary>
        public string TareDisplayWeight
        {
            get { return m_tareDisplayWeight; }
            set 
            {
                if (m_tareDisplayWeight == value) return;

                m_tareDisplayWeight = value;
            }
        }

        /// <summary>
        /// Gets the tare weight.
        /// </summary>
        /// <value>The tare weight.</value>
        public decimal TareWeight
        {
            get 
            {
                decimal tareWeight;

                // Parsed with the invariant culture, so the decimal separator must be '.' whatever
                // the machine's locale; for example "2.50" parses, "2,50" does not.
                if (decimal.TryParse(m_tareDisplayWeight, NumberStyles.Float, CultureInfo.InvariantCulture, out tareWeight))
                {
                    return tareWeight;
                }
                
                // decimal.MinValue marks tare text that is missing or cannot be parsed; callers
                // must check for it before doing arithmetic.
                return decimal.MinValue;
            }
        }

        /// <summary>
        /// The units in string form
        /// </summary>
        public string UnitsString
        {
            get { return m_unitsString; }
            set 
            {
                if (m_unitsString == value) return;

                m_unitsString = value;
            }
        }

        /// <summary>
        /// The current weigh mode of the scale.
        /// </summary>
        public WeighMode WeighMode
        {
            get { return m_weighMode; }
            set 
            {
                if (m_weighMode == value) return;

                m_weighMode = value;
            }
        }

        /// <summary>
        /// Gets the weight.
        /// </summary>
        /// <value>The weight.</value>
        private decimal Weight
        {
            get
            {
                decimal weight;

                // Same parse rules and decimal.MinValue sentinel as TareWeight; Weight is private
                // and is used only through GrossWeight and NetWeight.
                if (decimal.TryParse(m_displayWeight, NumberStyles.Float, CultureInfo.InvariantCulture, out weight))
                {                
                    return weight;
                }

                return decimal.MinValue;
            }
        }
    }
}
