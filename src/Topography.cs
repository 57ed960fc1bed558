/*
 * Reads a biome's terrain settings from a hashtable, keeping the field's default for each key that
 * is missing or not a number and recording a warning or an error in the validation info. Each key
 * goes through ReadNumber, and the three size values are then checked together. The parameterless
 * constructor keeps every default and an empty validation.
 */
using System.Collections;

/// <summary>
/// How a biome's terrain is shaped (size, unit length, hills), from its entry in the Biomes file.
/// </summary>
public class Topography
{
    private const string CONFIG_KEY_MESH_WIDTH = "TerrainWidth";
    private const string CONFIG_KEY_MESH_DEPTH = "TerrainDepth";
    private const string CONFIG_KEY_UNIT_LENGTH = "TerrainUnitLength";
    private const string CONFIG_KEY_MAX_ELEVATION_CHANGE = "MaxElevationChange";
    private const string CONFIG_KEY_HILL_SPACING = "HillSpacing";
    /// <summary>
    /// The {0} slot takes the type name and {1} the key. A missing key is only a warning, while a
    /// key with the wrong type is an error.
    /// </summary>
    private const string MISSING_CONFIG_WARNING = "({0}) Config key {1} not found. Using default value.";
    private const string WRONG_TYPE_ERROR = "({0}) Config key {1} expects a number. Using default value.";

    public const int DEFAULT_MESH_WIDTH = 40;
    public const int DEFAULT_MESH_DEPTH = 80;
    public const float DEFAULT_UNIT_LENGTH = 3f;
    public const float DEFAULT_MAX_ELEVATION_CHANGE = 6f;
    public const float DEFAULT_HILL_SPACING = 60f;

    private int m_MeshWidth = DEFAULT_MESH_WIDTH;
    private int m_MeshDepth = DEFAULT_MESH_DEPTH;
    private float m_UnitLength = DEFAULT_UNIT_LENGTH;
    private float m_MaxElevationChange = DEFAULT_MAX_ELEVATION_CHANGE;
    private float m_HillSpacing = DEFAULT_HILL_SPACING;
    private ValidationInfo m_ValidationInfo = new ValidationInfo();

    public Topography()
    {
    }

    public Topography(Hashtable hashTable)
    {
        m_ValidationInfo.Clear();

        double value;

        if (ReadNumber(hashTable, CONFIG_KEY_MESH_WIDTH, out value))
        {
            // The cast truncates toward zero, so 40.9 becomes 40 and 1.9 becomes 1, which then
            // fails the size check below.
            m_MeshWidth = (int)value;
        }

        if (ReadNumber(hashTable, CONFIG_KEY_MESH_DEPTH, out value))
        {
            m_MeshDepth = (int)value;
        }

        if (ReadNumber(hashTable, CONFIG_KEY_UNIT_LENGTH, out value))
        {
            m_UnitLength = (float)value;
        }

        if (ReadNumber(hashTable, CONFIG_KEY_MAX_ELEVATION_CHANGE, out value))
        {
            m_MaxElevationChange = (float)value;
        }

        if (ReadNumber(hashTable, CONFIG_KEY_HILL_SPACING, out value))
        {
            // MaxElevationChange and HillSpacing are taken as read, with no range check.
            m_HillSpacing = (float)value;
        }

        // A mesh needs at least two cells each way and a unit of positive length.
        if (m_MeshWidth < 2 || m_MeshDepth < 2 || m_UnitLength <= 0f)
        {
            m_ValidationInfo.AddError("(" + GetType().ToString() + ") Terrain size must be at least 2 by 2 units of positive length. Using default values.");
            // All three size values fall back together even if only one is bad. For example, width
            // 1 with depth 100 gives a 40 by 80 terrain, not 40 by 100.
            m_MeshWidth = DEFAULT_MESH_WIDTH;
            m_MeshDepth = DEFAULT_MESH_DEPTH;
            m_UnitLength = DEFAULT_UNIT_LENGTH;
        }
    }

    public int MeshWidth
    {
        get { return m_MeshWidth; }
    }

    public int MeshDepth
    {
        get { return m_MeshDepth; }
    }

    public float UnitLength
    {
        get { return m_UnitLength; }
    }

    /// <summary>
    /// Height of the highest hill above the lowest hollow.
    /// </summary>
    public float MaxElevationChange
    {
        get { return m_MaxElevationChange; }
    }

    /// <summary>
    /// World distance between neighbouring hill tops.
    /// </summary>
    public float HillSpacing
    {
        get { return m_HillSpacing; }
    }

    public ValidationInfo Validation
    {
        get { return m_ValidationInfo; }
    }

    private bool ReadNumber(Hashtable hashTable, string key, out double value)
    {
        // Every false return leaves value at 0. The constructor assigns only on true, so the field
        // keeps its default.
        value = 0.0;

        if (!hashTable.ContainsKey(key))
        {
            m_ValidationInfo.AddWarning(string.Format(MISSING_CONFIG_WARNING, GetType().ToString(), key));
            return false;
        }

        object entry = hashTable[key];

        // Numbers parsed from the data files arrive as double; other number types are taken too.
        if (entry is double || entry is float || entry is int || entry is long)
        {
            // Int, long and float values are widened to double here.
            value = System.Convert.ToDouble(entry);
            return true;
        }

        // A value of any other type, such as the string "40", is rejected rather than parsed.
        m_ValidationInfo.AddError(string.Format(WRONG_TYPE_ERROR, GetType().ToString(), key));
        return false;
    }
}
