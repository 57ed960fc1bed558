/*
 * Turns one text token from a segment lane into a typed cell plus a value, and exposes that value
 * through type-checked getters. ParseCell tries its cases in a fixed order: '.' empty runs, then
 * petal tokens, ember tokens, obstacles ('#' or any letter or digit), and finally '@', '&', '~',
 * '^', '+' and '-'. An empty token, or one that no case accepts, becomes a single empty cell, the
 * latter with a warning in ValidationInfo. Each getter returns the stored value only for its
 * matching types and a neutral default otherwise: an empty string, 0 or 1.
 */
using System;

public class SegmentLaneCell {
    public const string ARC_ID_PREFIX = "ARC";

    public const string PATH_ID_PREFIX = "PATH_";

    private const string NON_LETHAL_ID = "NON_LETHAL";

    private eType m_Type;
    private int m_HeightIndex;
    /// <summary>
    /// Starts as a boxed int; lane-height and elevation cells without a readable number keep it, so
    /// GetElevation's float check yields 0 for them.
    /// </summary>
    private object m_Value = 0;

    private ValidationInfo m_ValidationInfo = new ValidationInfo();

    /// <summary>
    /// Parses the cell (a String representing a cell game object).
    /// </summary>
    /// <param name="laneCell">Lane cell.</param>
    /// <param name="heightIndex">Height index of the cell in the lane.</param>
    public SegmentLaneCell(string laneCell, int heightIndex) {
        m_ValidationInfo.Clear();
        ParseCell(laneCell);

        m_HeightIndex = heightIndex;
    }

    /// <summary>
    /// Builds a cell from a ready type and value without parsing; the height index stays 0.
    /// </summary>
    public SegmentLaneCell(eType cellType, object value) {
        m_ValidationInfo.Clear();

        m_Type = cellType;
        m_Value = value;
    }

    /// <summary>
    /// What kind of cell is it?
    /// </summary>
    public eType CellType {
        get { return m_Type; }
    }

    /// <summary>
    /// What height index is the segment lane that contains this cell?
    /// </summary>
    public int HeightIndex {
        get { return m_HeightIndex; }
    }

    /// <summary>
    /// Gets the validation info (contains warnings and errors) for this cell.
    /// </summary>
    public ValidationInfo ValidationInfo {
        get { return m_ValidationInfo; }
    }

    public bool IsEmpty() {
        // Besides EMPTY, non-lethal obstacle, portal, lane-height and elevation cells also count
        // as empty here.
        return m_Type == eType.EMPTY || m_Type == eType.NON_LETHAL_OBSTACLE || m_Type == eType.PORTAL || m_Type == eType.LANE_HEIGHT || m_Type == eType.ELEVATION;
    }

    public bool IsPetal() {
        return m_Type == eType.PETAL_INDIVIDUAL
            || m_Type == eType.PETAL_GROUP
            || m_Type == eType.PETAL_SUPER
            || m_Type == eType.PETAL_PATH_BOUNDS
            || m_Type == eType.PETAL_PATH_ARC
            || m_Type == eType.PETAL_PATH_SEPARATOR;
    }
    public bool IsEmber() {
        return m_Type == eType.EMBER
            || m_Type == eType.EMBER_LARGE
            || m_Type == eType.EMBER_PATH_ARC
            || m_Type == eType.EMBER_PATH_BOUNDS
            || m_Type == eType.EMBER_PATH_SEPARATOR;
    }

    public int GetEmptyAmount() {
        // A token of '.4' stores 4, so this returns 4; every other cell, and a bare '.', gives 1.
        if (m_Type == eType.EMPTY && m_Value is int) {
            return (int)m_Value;
        }

        return 1;
    }

    public string GetObstacleId() {
        // All non-lethal obstacles share one id whatever follows the '#'; a lethal token such as
        // 'log2' returns its upper-cased form 'LOG2'.
        if (m_Type == eType.NON_LETHAL_OBSTACLE) {
            return NON_LETHAL_ID;
        } else if (m_Type == eType.LETHAL_OBSTACLE && m_Value is string) {
            return (string)m_Value;
        }
        return string.Empty;
    }

    public string GetPetalPathId() {
        if (m_Type == eType.PETAL_PATH_BOUNDS || m_Type == eType.PETAL_PATH_ARC || m_Type == eType.PETAL_PATH_SEPARATOR) {
            if (m_Value is string) {
                return (string)m_Value;
            }
        }

        return string.Empty;
    }

    public string GetPetalArcId() {
        string arcId = string.Empty;
        if (m_Type == eType.PETAL_PATH_ARC && m_Value is string) {
            arcId = (string)m_Value;
            // Arc values begin with "ARCPATH_", so removing "ARC" leaves a path id: "ARCPATH_3"
            // becomes "PATH_3". Replace removes every occurrence, not just the prefix.
            arcId = arcId.Replace(ARC_ID_PREFIX, string.Empty);
        }
        return arcId;
    }

    public string GetEmberPathId() {
        if (m_Type == eType.EMBER_PATH_BOUNDS || m_Type == eType.EMBER_PATH_ARC || m_Type == eType.EMBER_PATH_SEPARATOR) {
            if (m_Value is string) {
                return (string)m_Value;
            }
        }

        return string.Empty;
    }

    public string GetEmberArcId() {
        string arcId = string.Empty;
        if (m_Type == eType.EMBER_PATH_ARC && m_Value is string) {
            arcId = (string)m_Value;
            arcId = arcId.Replace(ARC_ID_PREFIX, string.Empty);
        }
        return arcId;
    }

    public float GetElevation() {
        if ((m_Type == eType.LANE_HEIGHT || m_Type == eType.ELEVATION) && m_Value is float) {
            return (float)m_Value;
        }

        return 0.0f;
    }

    private void ParseCell(string laneCell) {
        if (laneCell.Length > 0) {

            if (laneCell[0] == '.') {
                m_Type = eType.EMPTY;
                m_Value = 1;

                if (laneCell.Length > 1) {
                    int val = 1;
                    // A failed parse, as in '.x', keeps the run length of 1; Int32.TryParse also
                    // accepts a sign, so '.-2' stores -2.
                    if (Int32.TryParse(laneCell.Substring(1), out val)) {
                        m_Value = val;
                    }
                }
            } else if (ParsePetal(laneCell)) {
                //Handled Petal case.
            } else if (ParseEmber(laneCell)) {
                //Handled Ember Case.
            } else if (ParseObstacle(laneCell)) {
                //Handled Obstacle case.
            } else if (laneCell[0] == '@') {
                m_Type = eType.HEART;
                m_Value = 1;
            } else if (laneCell[0] == '&') {
                m_Type = eType.POWERUP;
                m_Value = 1;
            } else if (laneCell[0] == '~') {
                m_Type = eType.PORTAL;
                m_Value = 1;
            } else if (laneCell[0] == '^') {
                m_Type = eType.LANE_HEIGHT;

                if (laneCell.Length > 1) {
                    double height = 0.0;
                    // A token of '^2.5' stores 2.5f; a bare '^' or an unreadable number leaves the
                    // value non-float.
                    if (Double.TryParse(laneCell.Substring(1), out height)) {
                        m_Value = (float)height;
                    }
                }

                //Default to Lane index 0 (Lowest's Lane) if we did not find a valid value.
            } else if (laneCell[0] == '+' || laneCell[0] == '-') {
                m_Type = eType.ELEVATION;

                if (laneCell.Length > 1) {
                    double val = 0.0;
                    if (Double.TryParse(laneCell.Substring(1), out val)) {
                        //For elevation, we want to store the sign in the Value
                        if (laneCell[0] == '-') {
                            val *= -1;
                        }

                        m_Value = (float)val;
                    }
                }

            } else {
                // Reached only by tokens whose first character fits no case above.
                m_ValidationInfo.AddWarning("Segments: Unknown type of cell: " + laneCell);
                m_Type = eType.EMPTY;
                m_Value = 1;
            }
        } else {
            m_Type = eType.EMPTY;
            m_Value = 1;
        }
    }

    private bool ParseObstacle(string laneCell) {
        // Upper-casing means lower-case ids are accepted too and are stored upper-cased; this runs
        // after the petal and ember parsers, so a 'P' or 'E' token they reject with a warning is
        // still taken here as a lethal obstacle.
        laneCell = laneCell.ToUpper();

        if (laneCell[0] == '#') {
            m_Type = eType.NON_LETHAL_OBSTACLE;
            // A bare '#' stores an empty string; the stored suffix is upper-cased but
            // GetObstacleId ignores it.
            m_Value = (laneCell.Length > 1) ? laneCell.Substring(1) : string.Empty;
        } else if ((laneCell[0] >= 'A' && laneCell[0] <= 'Z') || (laneCell[0] >= '0' && laneCell[0] <= '9')) {
            m_Type = eType.LETHAL_OBSTACLE;
            m_Value = laneCell;
        } else {
            return false;
        }

        return true;
    }

    private bool ParsePetal(string laneCell) {
        if (!(laneCell[0] == 'p' || laneCell[0] == 'P')) {
            return false;
        }

        // Exact matches come first, so 'ppp' is super before the "pp" prefix check; then "p-a" is
        // tested before "p" so arcs are not read as bounds.
        if (laneCell.CompareTo("p") == 0) {
            m_Type = eType.PETAL_INDIVIDUAL;
            m_Value = 1;
        } else if (laneCell.CompareTo("P") == 0) {
            m_Type = eType.PETAL_GROUP;
            m_Value = 1;
        } else if (laneCell.CompareTo("ppp") == 0) {
            m_Type = eType.PETAL_SUPER;
            m_Value = 1;
        } else if (laneCell.StartsWith("p-a")) {
            m_Type = eType.PETAL_PATH_ARC;
            m_Value = "ARCPATH_";
            if (laneCell.Length > 3) {
                m_Value += laneCell.Substring(3);
            }
        } else if (laneCell.StartsWith("pp")) {
            m_Type = eType.PETAL_PATH_SEPARATOR;
            // Separators and bounds share the PATH_ prefix, so 'pp2' and 'p2' both yield "PATH_2";
            // 'pppp' becomes a separator with "PATH_pp".
            m_Value = PATH_ID_PREFIX;
            if (laneCell.Length > 2) {
                m_Value += laneCell.Substring(2);
            }
        } else if (laneCell.StartsWith("p")) {
            m_Type = eType.PETAL_PATH_BOUNDS;
            // Any other lower-case 'p' token lands here, e.g. 'p-b' gives "PATH_-b"; only an
            // upper-case 'P' with more characters reaches the warning.
            m_Value = PATH_ID_PREFIX + laneCell.Substring(1);
        } else {
            m_ValidationInfo.AddWarning(laneCell + " is not a recognized Petal type.");
            return false;
        }

        return true;
    }

    private bool ParseEmber(string laneCell) {
        if (!(laneCell[0] == 'e' || laneCell[0] == 'E')) {
            return false;
        }

        // Same scheme as ParsePetal, but with no three-letter super form and 'E' as the large
        // ember.
        if (laneCell.CompareTo("e") == 0) {
            m_Type = eType.EMBER;
            m_Value = 1;
        } else if (laneCell.CompareTo("E") == 0) {
            m_Type = eType.EMBER_LARGE;
            m_Value = 1;
        } else if (laneCell.StartsWith("e-a")) {
            m_Type = eType.EMBER_PATH_ARC;
            m_Value = "ARCPATH_";
            if (laneCell.Length > 3) {
                m_Value += laneCell.Substring(3);
            }
        } else if (laneCell.StartsWith("ee")) {
            m_Type = eType.EMBER_PATH_SEPARATOR;
            m_Value = PATH_ID_PREFIX;
            if (laneCell.Length > 2) {
                m_Value += laneCell.Substring(2);
            }
        } else if (laneCell.StartsWith("e")) {
            m_Type = eType.EMBER_PATH_BOUNDS;
            m_Value = PATH_ID_PREFIX + laneCell.Substring(1);
        } else {
            m_ValidationInfo.AddWarning(laneCell + " is not a recognized Ember type.");
            return false;
        }

        return true;
    }

    #region Public Enums

    public enum eType { EMPTY, LETHAL_OBSTACLE, NON_LETHAL_OBSTACLE,
        PETAL_INDIVIDUAL, PETAL_GROUP, PETAL_SUPER, PETAL_PATH_BOUNDS, PETAL_PATH_SEPARATOR, PETAL_PATH_ARC,
        EMBER, EMBER_LARGE, EMBER_PATH_BOUNDS, EMBER_PATH_SEPARATOR, EMBER_PATH_ARC,
        HEART, POWERUP, PORTAL, LANE_HEIGHT, ELEVATION };

    #endregion
}
