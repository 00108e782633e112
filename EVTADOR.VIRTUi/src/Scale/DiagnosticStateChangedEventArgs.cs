/*
 * Holds one scale's change between two diagnostic state codes and turns it into text. The
 * constructor only stores its arguments, and all parsing happens lazily in the getters, so
 * malformed input fails when the text is read, not when the event is built. Both state codes go
 * through one lookup to become labels. Only the new code picks the layout used to parse the
 * context string. Cell readings are printed two ways: culture-formatted for people and invariant
 * "cell!value?" pairs for machines. ToString stitches the readable labels, cell lines and parsed
 * context into one report.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EVTADOR.VIRTUi.Scale;

namespace EVTADOR.VIRTUi.Scale
{
    /// <summary>
    /// Carries one scale's change of diagnostic state with the raw cell readings and the
    /// state-specific context text behind it. Fields are set once in the constructor and never
    /// changed.
    /// </summary>
    public class DiagnosticStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Raw context text. Its delimiters depend on the new state code, for example ';' groups
        /// for cell connection or '?' entries for power, and it is parsed only when
        /// FormattedAdditionalContextData is read.
        /// </summary>
        private string m_additionalContextData;
        /// <summary>
        /// Keys are cell numbers and values are raw readings. Both cell formatters enumerate it, so
        /// a null dictionary makes them and ToString throw.
        /// </summary>
        private Dictionary<int, double> m_cellValues;
        /// <summary>
        /// One-character code that chooses both the readable label and the context layout.
        /// Comparison is case-sensitive, so "p" matches no case.
        /// </summary>
        private string m_newDiagnosticState;
        /// <summary>
        /// Used only to build the previous-state label and is never parsed for context.
        /// </summary>
        private string m_previousDiagnosticState;
        /// <summary>
        /// Not range-checked, and it appears unchanged in the ToString header.
        /// </summary>
        private int m_scaleNumber;

        /// <summary>
        /// No argument is validated, so an unknown code or a null value surfaces later as an empty
        /// label, empty context text or an exception from a getter.
        /// </summary>
        public DiagnosticStateChangedEventArgs(int scaleNumber, string newDiagnosticState, string previousDiagnosticState, Dictionary<int, double> cellValues, string additionalContextData)
        {
            m_scaleNumber = scaleNumber;
            m_newDiagnosticState = newDiagnosticState;
            m_previousDiagnosticState = previousDiagnosticState;
            // The dictionary is held by reference, so later changes by the caller show through
            // CellValues and the formatted views.
            m_cellValues = cellValues;
            // A null context is accepted here. It then throws in FormattedAdditionalContextData
            // for every handled state, including power and excitation, which call Split rather
            // than Contains.
            m_additionalContextData = additionalContextData;
        }

        /// <summary>
        /// Maps a one-character state code to a label. A single space means no error, and any
        /// unknown code, including a longer string, yields an empty string.
        /// </summary>
        private static string GetHumanReadableDiagnosticState(string state)
        {
            // A null state matches no case and falls to default, so it also returns an empty
            // string.
            switch (state)
            {
                case "P":
                    {
                        return "Power Supply";
                    }
                case "S":
                    {
                        return "Slave Communications";
                    }
                case "E":
                    {
                        return "Excitation Voltage";
                    }
                case "C":
                    {
                        return "Cell Connection";
                    }
                case "R":
                    {
                        return "Zero Reference";
                    }
                case "V":
                    {
                        return "Overloaded Cell";
                    }
                case "D":
                    {
                        return "Drift";
                    }
                case "U":
                    {
                        return "Underloaded Cell";
                    }
                case "N":
                    {
                        return "Peak Noise";
                    }
                case "L":
                    {
                        return "Unbalanced Load";
                    }
                // The space is what separates "no error" from an unknown code, which both look
                // blank in raw packets but not here.
                case " ":
                    {
                        return "No Error";
                    }
                default:
                    {
                        return "";
                    }
            }
        }

        /// <summary>
        /// ToString reads FormattedCellValues and FormattedAdditionalContextData, so any exception
        /// from a null dictionary, null context or malformed token propagates from here.
        /// </summary>
        public override string ToString()
        {
            // Both state labels pass through GetHumanReadableDiagnosticState, so an unknown code
            // prints as an empty field, not as the raw code.
            return string.Format("iQube2 Diagnostic Event Detected.\r\nScale: {0}\r\nPrevious State: {1}\r\nNew State: {2}\r\nCell Data\r\n---------\r\n{3}\r\nAdditional Data\r\n----------------\r\n{4}", ScaleNumber, PreviousDiagnosticStateReadable, NewDiagnosticStateReadable, FormattedCellValues, FormattedAdditionalContextData);
        }

        /// <summary>
        /// Unparsed text, returned exactly as passed to the constructor.
        /// </summary>
        public string AdditionalContextData
        {
            get
            {
                return m_additionalContextData;
            }
        }

        /// <summary>
        /// Returns the stored instance, so a handler that edits entries here changes what later
        /// readers of the formatted getters and ToString see.
        /// </summary>
        public Dictionary<int, double> CellValues
        {
            get
            {
                return m_cellValues;
            }
        }

        /// <summary>
        /// Formats m_additionalContextData by the layout that belongs to the new state. Any state
        /// without a case, including the space for no error, returns an empty string. Every branch
        /// that calls Contains assumes the context text is not null.
        /// </summary>
        public string FormattedAdditionalContextData
        {
            get
            {
                // Stays empty for any state without a case. Cell connection and slave
                // communications return directly instead, which gives the caller the same result.
                var retVal = "";
                // Only the new state is consulted. A null code reaches no case and yields an empty
                // string without touching the context.
                switch (m_newDiagnosticState)
                {
                    case "C":
                        {
                            StringBuilder sb = new StringBuilder();
                            // Any occurrence of "OK" anywhere in the text counts as no fault, even
                            // inside a longer token.
                            if (!m_additionalContextData.Contains("OK"))
                            {
                                // Each ';' group is "scale cell cell ...". For example, "1 2 4; 3
                                // 1" lists scale 1 cells 2 and 4, then scale 3 cell 1.
                                string[] scaleAndCell = m_additionalContextData.Split(';');
                                // A trailing ';' produces a final empty group, which splits to a
                                // single empty token and adds only the blank separator line.
                                for (int scaleIndex = 0; scaleIndex < scaleAndCell.Length; scaleIndex++)
                                {
                                    // TrimStart removes only leading spaces. Repeated inner spaces
                                    // give empty tokens, so "1 2  4" splits to "1", "2", "", "4"
                                    // and prints a line with an empty cell.
                                    var data = (scaleAndCell[scaleIndex].TrimStart()).Split(' ');
                                    // Starts at index 1 because data[0] is the scale. A group with
                                    // only a scale number adds just the blank separator line.
                                    for (int cellIndex = 1; cellIndex < data.Length; cellIndex++)
                                    {
                                        // For group "1 2", this prints "Scale:1  Cell:2" with two
                                        // spaces before "Cell".
                                        sb.AppendFormat("Scale:{0}  Cell:{1}\r\n", data[0], data[cellIndex]);
                                    }
                                    sb.Append("\r\n");
                                }
                                return sb.ToString();
                            }
                            else
                            {
                                // Reached whenever "OK" appears, even if other failure groups are
                                // also present in the text.
                                return "No cell connection problems.\r\n\r\n";
                            }
                        }
                    case "P":
                        {
                            // There is no "OK" check here, so any context text is parsed into
                            // board lines.
                            StringBuilder sb = new StringBuilder();
                            // Board entries are split by '?' and each holds "board!voltage". For
                            // example, "1!11.9?2!12.0?" gives boards 1 and 2. The empty entry
                            // after a trailing '?' fails the length checks and adds only a blank
                            // line.
                            string[] boardAndVoltage = m_additionalContextData.Split('?');
                            for (int boardIndex = 0; boardIndex < boardAndVoltage.Length; boardIndex++)
                            {
                                // Parts after a second '!' are ignored, so "1!11.9!x" prints board
                                // 1 at 11.9.
                                string[] data = boardAndVoltage[boardIndex].Split('!');
                                // The non-empty board check skips entries like "!12.0", so a
                                // voltage with no board prints nothing but the blank line.
                                if (data.Length >= 2 && data[0].Length > 0)
                                {
                                    sb.AppendFormat("Board:{0} Voltage:{1}\r\n", data[0], data[1]);
                                }
                                // The blank line is added for every entry, skipped or not, so
                                // "1!11.9?" yields the board line, a blank line, then another
                                // blank line for the empty tail entry.
                                sb.Append("\r\n");
                            }
                            retVal = sb.ToString();
                            break;
                        }
                    case "E":
                        {
                            StringBuilder sb = new StringBuilder();
                            // This uses the same "board!voltage?" layout as the power case, and it
                            // has no "OK" shortcut.
                            string[] boardAndVoltage = m_additionalContextData.Split('?');
                            for (int boardIndex = 0; boardIndex < boardAndVoltage.Length; boardIndex++)
                            {
                                // The parsing matches the power case exactly, so a change to one
                                // layout needs the same change in the other.
                                string[] data = boardAndVoltage[boardIndex].Split('!');
                                if (data.Length >= 2 && data[0].Length > 0)
                                {
                                    sb.AppendFormat("Board:{0} Voltage:{1}\r\n", data[0], data[1]);
                                }
                                sb.Append("\r\n");
                            }
                            retVal = sb.ToString();
                            break;
                        }
                    case "S":
                        {
                            StringBuilder sb = new StringBuilder();
                            // The substring check is case-sensitive, so "ok" does not count as no
                            // fault.
                            if (!m_additionalContextData.Contains("OK"))
                            {
                                string[] failures = m_additionalContextData.Split(';');
                                for (int failureIndex = 0; failureIndex < failures.Length; failureIndex++)
                                {
                                    // For group "3 A1F", this prints "Slave Device:3  Hardware
                                    // ID:A1F". Tokens after the second are ignored.
                                    var data = (failures[failureIndex].TrimStart()).Split(' ');
                                    // Each failure is "device hardwareId". Groups with fewer than
                                    // two tokens add only a blank line.
                                    if (data.Length >= 2)
                                    {
                                        sb.AppendFormat("Slave Device:{0}  Hardware ID:{1}\r\n", data[0], data[1]);
                                    }
                                    sb.Append("\r\n");
                                }
                                return sb.ToString();
                            }
                            else
                            {
                                return "No slave communications problems.\r\n\r\n";
                            }
                        }
                    case "R":
                        {
                            StringBuilder sb = new StringBuilder();
                            // As in the other cases, a single "OK" anywhere suppresses the parsing
                            // of every group.
                            if (!m_additionalContextData.Contains("OK"))
                            {
                                // Each group is "scale range cell:weight ...". Every token from
                                // index 2 on must contain ':', or indexing [1] throws.
                                string[] scaleRange = m_additionalContextData.Split(';');
                                for (int scaleIndex = 0; scaleIndex < scaleRange.Length; scaleIndex++)
                                {
                                    var data = (scaleRange[scaleIndex].TrimStart()).Split(' ');
                                    // A group with only a scale and range is skipped entirely,
                                    // apart from the blank line.
                                    if (data.Length >= 3)
                                    {
                                        // For group "2 100 1:5.5 3:6", this prints "Scale:2
                                        // Range:100", a dash rule, then a line for cell 1 with
                                        // weight 5.5 and one for cell 3 with weight 6.
                                        sb.AppendFormat("Scale:{0} Range:{1}\r\n", data[0], data[1]);
                                        sb.Append("----------------------------\r\n");
                                        for (int cellAndWeightIndex = 2; cellAndWeightIndex < data.Length; cellAndWeightIndex++)
                                        {
                                            // Parts after a second ':' are ignored, so "1:5:x"
                                            // reports weight 5.
                                            var cellAndWeight = data[cellAndWeightIndex].Split(':');
                                            sb.AppendFormat("Cell:{0} Approximate Weight:{1}\r\n", cellAndWeight[0], cellAndWeight[1]);
                                        }
                                    }
                                    // Every group, including empty or short ones, ends with
                                    // exactly one blank line in this case.
                                    sb.Append("\r\n");
                                }
                                retVal = sb.ToString();
                            }
                            else
                            {
                                retVal = "No cell zero reference problems.\r\n\r\n";
                            }
                            break;
                        }
                    case "V":
                        {
                            StringBuilder sb = new StringBuilder();
                            if (!m_additionalContextData.Contains("OK"))
                            {
                                string[] scaleThresholdAndCellValues = m_additionalContextData.Split(';');
                                for (int scaleIndex = 0; scaleIndex < scaleThresholdAndCellValues.Length; scaleIndex++)
                                {
                                    var data = (scaleThresholdAndCellValues[scaleIndex].TrimStart()).Split(' ');
                                    // Groups of three or more tokens list cells. Exactly two
                                    // tokens print the threshold with a "No Overloaded Cells"
                                    // note. One token prints only the blank line.
                                    if (data.Length >= 3)
                                    {
                                        sb.AppendFormat("Scale:{0} Threshold:{1}\r\n", data[0], data[1]);
                                        sb.Append("----------------------------\r\n");
                                        // The step of 2 reads only every other token from index 2.
                                        // For example, "1 50 1:60 x 2:70" reports cells 1 and 2
                                        // and ignores "x".
                                        for (int cellValueIndex = 2; cellValueIndex < data.Length; cellValueIndex += 2)
                                        {
                                            // A token at an even index without ':' makes
                                            // cellAndValue length 1, so reading [1] throws
                                            // IndexOutOfRangeException.
                                            var cellAndValue = data[cellValueIndex].Split(':');
                                            sb.AppendFormat("Cell:{0} mV:{1}\r\n", cellAndValue[0], cellAndValue[1]);
                                        }
                                        // This blank line plus the one after the branch means
                                        // listed groups end with two blank lines, while two-token
                                        // groups end with one.
                                        sb.Append("\r\n");
                                    }
                                    else if (data.Length == 2)
                                    {
                                        // For group "1 50", this prints "Scale:1 Threshold:50",
                                        // the rule and the no-overload note.
                                        sb.AppendFormat("Scale:{0} Threshold:{1}\r\n", data[0], data[1]);
                                        sb.Append("----------------------------\r\n");
                                        sb.Append("No Overloaded Cells.\r\n");
                                    }
                                    sb.Append("\r\n");
                                }
                                retVal = sb.ToString();
                            }
                            else
                            {
                                retVal = "No overloaded cell problems.\r\n\r\n";
                            }
                            break;
                        }
                    case "D":
                        {
                            StringBuilder sb = new StringBuilder();
                            if (!m_additionalContextData.Contains("OK"))
                            {
                                string[] scaleThresholdAndCellValues = m_additionalContextData.Split(';');
                                for (int scaleIndex = 0; scaleIndex < scaleThresholdAndCellValues.Length; scaleIndex++)
                                {
                                    var data = (scaleThresholdAndCellValues[scaleIndex].TrimStart()).Split(' ');
                                    // Drift has no two-token branch, so "1 50" prints nothing but
                                    // the blank line.
                                    if (data.Length >= 3)
                                    {
                                        sb.AppendFormat("Scale:{0} Threshold:{1}\r\n", data[0], data[1]);
                                        sb.Append("----------------------------\r\n");
                                        // Drift reads every token from index 2 as cell:uV, unlike
                                        // the overload and underload cases, which step by 2.
                                        for (int cellValueIndex = 2; cellValueIndex < data.Length; cellValueIndex++)
                                        {
                                            var cellAndValue = data[cellValueIndex].Split(':');
                                            // For group "1 20 2:15", this prints "Scale:1
                                            // Threshold:20", the rule, then "Cell:2 uV:15".
                                            sb.AppendFormat("Cell:{0} uV:{1}\r\n", cellAndValue[0], cellAndValue[1]);
                                        }
                                    }
                                    sb.Append("\r\n");
                                }
                                retVal = sb.ToString();
                            }
                            else
                            {
                                retVal = "No cell drift problems.\r\n\r\n";
                            }
                            break;
                        }
                    case "U":
                        {
                            StringBuilder sb = new StringBuilder();
                            if (!m_additionalContextData.Contains("OK"))
                            {
                                string[] scaleThresholdAndCellValues = m_additionalContextData.Split(';');
                                for (int scaleIndex = 0; scaleIndex < scaleThresholdAndCellValues.Length; scaleIndex++)
                                {
                                    var data = (scaleThresholdAndCellValues[scaleIndex].TrimStart()).Split(' ');
                                    // Unlike overload, listed groups get no extra blank line
                                    // inside the branch, so each group ends with a single blank
                                    // line.
                                    if (data.Length >= 3)
                                    {
                                        sb.AppendFormat("Scale:{0} Threshold:{1}\r\n", data[0], data[1]);
                                        sb.Append("----------------------------\r\n");
                                        // This steps by 2 like the overload case. The tokens
                                        // between are not shown.
                                        for (int cellValueIndex = 2; cellValueIndex < data.Length; cellValueIndex += 2)
                                        {
                                            // As with overload, each even-index token must contain
                                            // ':' or reading [1] throws.
                                            var cellAndValue = data[cellValueIndex].Split(':');
                                            sb.AppendFormat("Cell:{0} mV:{1}\r\n", cellAndValue[0], cellAndValue[1]);
                                        }
                                    }
                                    else if (data.Length == 2)
                                    {
                                        // For group "2 30", this prints "Scale:2 Threshold:30",
                                        // the rule and the no-underload note.
                                        sb.AppendFormat("Scale:{0} Threshold:{1}\r\n", data[0], data[1]);
                                        sb.Append("----------------------------\r\n");
                                        sb.Append("No Underloaded Cells.\r\n");
                                    }
                                    sb.Append("\r\n");
                                }
                                retVal = sb.ToString();
                            }
                            else
                            {
                                retVal = "No underloaded cell problems.\r\n\r\n";
                            }
                            break;
                        }
                    case "N":
                        {
                            StringBuilder sb = new StringBuilder();
                            if (!m_additionalContextData.Contains("OK"))
                            {
                                string[] scaleThresholdAndCellValues = m_additionalContextData.Split(';');
                                for (int scaleIndex = 0; scaleIndex < scaleThresholdAndCellValues.Length; scaleIndex++)
                                {
                                    var data = (scaleThresholdAndCellValues[scaleIndex].TrimStart()).Split(' ');
                                    // Groups with fewer than three tokens, including the empty
                                    // group after a trailing ';', are silently skipped.
                                    if (data.Length >= 3)
                                    {
                                        sb.AppendFormat("Scale:{0} Threshold:{1}\r\n", data[0], data[1]);
                                        sb.Append("----------------------------\r\n");
                                        // Every token from index 2 is read, as in drift, and the
                                        // values are labelled uV rather than mV.
                                        for (int cellValueIndex = 2; cellValueIndex < data.Length; cellValueIndex += 1)
                                        {
                                            var cellAndValue = data[cellValueIndex].Split(':');
                                            // With no blank line between groups, the cell lines of
                                            // consecutive scales run together, separated only by
                                            // each group's header and rule.
                                            sb.AppendFormat("Cell:{0} uV:{1}\r\n", cellAndValue[0], cellAndValue[1]);
                                        }
                                    }
                                }
                                // Noise adds one blank line after all groups, not one per group.
                                // Groups with fewer than three tokens add nothing.
                                sb.Append("\r\n");
                                retVal = sb.ToString();
                            }
                            else
                            {
                                retVal = "No cell noise problems.\r\n\r\n";
                            }
                            break;
                        }
                    case "L":
                        {
                            StringBuilder sb = new StringBuilder();
                            // "OK" anywhere suppresses all groups, as in zero reference.
                            if (!m_additionalContextData.Contains("OK"))
                            {
                                // This uses the same "scale range cell:weight" layout as zero
                                // reference.
                                string[] scaleRange = m_additionalContextData.Split(';');
                                for (int scaleIndex = 0; scaleIndex < scaleRange.Length; scaleIndex++)
                                {
                                    var data = (scaleRange[scaleIndex].TrimStart()).Split(' ');
                                    // Groups of two or fewer tokens add only the blank line, with
                                    // no header.
                                    if (data.Length >= 3)
                                    {
                                        sb.AppendFormat("Scale:{0} Range:{1}\r\n", data[0], data[1]);
                                        sb.Append("----------------------------\r\n");
                                        for (int cellAndWeightIndex = 2; cellAndWeightIndex < data.Length; cellAndWeightIndex++)
                                        {
                                            var cellAndWeight = data[cellAndWeightIndex].Split(':');
                                            // A token without ':' throws here, as in zero
                                            // reference.
                                            sb.AppendFormat("Cell:{0} Approximate Weight:{1}\r\n", cellAndWeight[0], cellAndWeight[1]);
                                        }
                                    }
                                    sb.Append("\r\n");
                                }
                                retVal = sb.ToString();
                            }
                            else
                            {
                                retVal = "No unbalanced cell problems.\r\n\r\n";
                            }
                            break;
                        }
                }
                // Reached only by the cases that break and by the default path.
                return retVal;
            }
        }

        /// <summary>
        /// One line per cell, in dictionary enumeration order. "N6" formats with the current
        /// culture, so this text is for display only.
        /// </summary>
        public string FormattedCellValues
        {
            get
            {
                // An empty dictionary gives an empty string, which leaves the cell section of
                // ToString blank.
                StringBuilder sb = new StringBuilder();
                foreach (var key in m_cellValues.Keys)
                {
                    // "N6" adds group separators and six decimals. Under a culture using '.' and
                    // ',' as separators, 1234.5 prints "1,234.500000".
                    sb.AppendFormat("Cell:{0} Raw mV:{1}\r\n", key, m_cellValues[key].ToString("N6"));
                }
                return sb.ToString();
            }
        }

        public string NewDiagnosticState
        {
            get
            {
                return m_newDiagnosticState;
            }
        }

        /// <summary>
        /// Recomputed on every read from the stored code and never cached.
        /// </summary>
        public string NewDiagnosticStateReadable
        {
            get
            {
                return GetHumanReadableDiagnosticState(m_newDiagnosticState);
            }
        }

        /// <summary>
        /// Machine-readable "cell!value?" pairs that use invariant culture, so the decimal point is
        /// always '.'. For example, {1: 0.5, 2: 1.25} gives "1!0.5?2!1.25?".
        /// </summary>
        public string ParsableCellValues
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // The order follows dictionary enumeration, the same order FormattedCellValues
                // uses. An empty dictionary yields an empty string.
                foreach (var key in m_cellValues.Keys)
                {
                    // The pairs use the same '!' and '?' delimiters that the power and excitation
                    // branches split on, and invariant formatting avoids group separators.
                    sb.Append(string.Format("{0}!{1}?", key, m_cellValues[key].ToString(System.Globalization.CultureInfo.InvariantCulture)));
                }
                return sb.ToString();
            }
        }

        public string PreviousDiagnosticState
        {
            get
            {
                return m_previousDiagnosticState;
            }
        }

        /// <summary>
        /// Same lookup as the new-state label, so an unknown previous code prints as empty.
        /// </summary>
        public string PreviousDiagnosticStateReadable
        {
            get
            {
                return GetHumanReadableDiagnosticState(m_previousDiagnosticState);
            }
        }

        /// <summary>
        /// Reported exactly as passed in, with no range check.
        /// </summary>
        public int ScaleNumber
        {
            get
            {
                return m_scaleNumber;
            }
        }
    }
}
