using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Stores obstacle data including available actions lanes and biomes where it can be used.
/// </summary>
public class ObstacleData
{
	//------------------------------------------------------------------------/
	// Declarations
	//------------------------------------------------------------------------/
	/// <summary>
	/// Represents a lane action.
	/// </summary>
	public struct sLaneAction
	{
		// Private
		private eAction m_Action;

		// Public
		/// <summary>
		/// Initializes a new instance of the <see cref="ObstacleData+sLaneAction"/> struct.
		/// </summary>
		/// <param name="defaultAction">Default action.</param>
		public sLaneAction(eAction defaultAction)
		{
			m_Action = defaultAction;
			HeightOffset = 0f;
			Action = defaultAction;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObstacleData+sLaneAction"/> struct.
		/// </summary>
		/// <param name="defaultAction">Default action.</param>
		/// <param name="heightOffset">Height offset.</param>
		public sLaneAction(eAction defaultAction, float heightOffset)
		{
			m_Action = defaultAction;
			HeightOffset = heightOffset;
		}

		// Public
		/// <summary>
		/// Gets or sets the action.
		/// </summary>
		/// <value>The action.</value>
		public eAction Action
		{
			get
			{
				return m_Action;
			}

			set
			{
				if (m_Action != value)
				{
					m_Action = value;
					if (DEFAULT_ACTION_OFFSETS.ContainsKey(m_Action))
					{
						HeightOffset = DEFAULT_ACTION_OFFSETS[m_Action];
					}
					else
					{
						HeightOffset = 0f;
					}
				}
			}
		}

		/// <summary>
		/// Gets the height offset.
		/// </summary>
		/// <value>The height offset.</value>
		public float HeightOffset { get; set; }
	}

	/// <summary>
	/// Type of action available for each obstacle lane
	/// </summary>
	public enum eAction
	{
		FREE = 0,
		JUMP,
		AVOID,
		DUCK
	}

	/// <summary>
	/// Obstacle types
	/// </summary>
	public enum eType
	{
		STATIC = 0,
		DYNAMIC,
		SIDE_SCROLLING
	}

	//------------------------------------------------------------------------/
	// Fields
	//------------------------------------------------------------------------/
	// Private
	private static readonly Dictionary<eAction, float> DEFAULT_ACTION_OFFSETS = new Dictionary<eAction, float>()
	{
		{ eAction.FREE, 0.0f },
		{ eAction.JUMP, 3.0f },
		{ eAction.AVOID, 6.0f },
		{ eAction.DUCK, 0.0f }
	};
	private bool m_IsEventTrigger;
	private string m_ObstacleId = string.Empty;
	private List<List<sLaneAction>>	m_LaneActions = new List<List<sLaneAction>>();
	private List<string> m_BiomeIds = new List<string>();
	private List<string> m_WeatherIds = new List<string>();
	private eType m_Type = eType.STATIC;
	private ValidationInfo m_ValidationInfo = new ValidationInfo();

	//------------------------------------------------------------------------/
	// Constructor destructor
	//------------------------------------------------------------------------/
	// Public
	/// <summary>
	/// Initializes a new instance of the <see cref="ObstacleData"/> class.
	/// </summary>
	public ObstacleData()
	{
		// Create the first skipping lane, no obstacle here
		List<sLaneAction> row = new List<ObstacleData.sLaneAction>();
		row.Add(new sLaneAction(eAction.FREE));
		m_LaneActions.Add(row);
		// Just to start with a valid biome ID
		m_BiomeIds.Add(eBiomeId.DESERT);
		m_WeatherIds.Add(eWeatherId.FINE);
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="ObstacleData"/> class.
	/// </summary>
	/// <param name="obsData">Obstacle data.</param>
	public ObstacleData(ObstacleData obsData)
	{
		m_ObstacleId = obsData.ObstacleId;
		m_IsEventTrigger = obsData.IsEventTrigger;
		foreach (List<sLaneAction> laneRow in obsData.LaneActions)
		{
			m_LaneActions.Add(new List<sLaneAction>(laneRow));
		}
		m_BiomeIds = new List<string>(obsData.BiomeIds);
		m_WeatherIds = new List<string>(obsData.WeatherIds);
		m_Type = obsData.ObstacleType;
		m_ValidationInfo = obsData.ValidationInfo;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="ObstacleData"/> class.
	/// </summary>
	/// <param name="obstacleId">Obstacle identifier.</param>
	/// <param name="serialization">Serialization.</param>
	public ObstacleData(string obstacleId, object serialization)
	{
		m_ObstacleId = obstacleId;
		m_ValidationInfo.Clear();
		Deserialize(serialization);
	}

	//------------------------------------------------------------------------/
	// Properties
	//------------------------------------------------------------------------/
	// Public
	/// <summary>
	/// Gets or sets the obstacle identifier.
	/// </summary>
	/// <value>The obstacle identifier.</value>
	public string ObstacleId
	{
		get
		{
			return m_ObstacleId;
		}

		set
		{
			m_ObstacleId = value;
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="ObstacleData"/>
	/// is an scripted event
	/// </summary>
	/// <value><c>true</c> if Is event trigger; otherwise, <c>false</c>.</value>
	public bool IsEventTrigger
	{
		get
		{
			return m_IsEventTrigger;
		}

		set
		{
			m_IsEventTrigger = value;
		}
	}

	/// <summary>
	/// Gets or sets the the types of obstacle.
	/// </summary>
	/// <value>The obstacle type.</value>
	public eType ObstacleType
	{
		get
		{
			return m_Type;
		}

		set
		{
			m_Type = value;
		}
	}	
	
	/// <summary>
	/// Gets the validation info.
	/// </summary>
	/// <value>The validation info.</value>
	public ValidationInfo ValidationInfo
	{
		get
		{
			return m_ValidationInfo;
		}
	}

	/// <summary>
	/// Gets the number of actions.
	/// </summary>
	/// <value>The number of actions.</value>
	public int NbActions
	{
		get
		{
			return NbRows * NbLanes;
		}
	}

	/// <summary>
	/// Gets the number of rows.
	/// </summary>
	/// <value>The number of rows.</value>
	public int NbRows
	{
		get
		{
			return m_LaneActions.Count;
		}
	}

	/// <summary>
	/// Gets the number of lanes.
	/// </summary>
	/// <value>The number of lanes.</value>
	public int NbLanes
	{
		get
		{
			if (NbRows > 0)
			{
				return m_LaneActions[0].Count;
			}
			else
			{
				return 0;
			}
		}
	}

	/// <summary>
	/// Gets or sets the lane actions.
	/// </summary>
	/// <value>The lane actions.</value>
	public List<List<sLaneAction>> LaneActions
	{
		get
		{
			return m_LaneActions;
		}
		set
		{
			m_LaneActions = value;
		}
	}

	/// <summary>
	/// Gets or sets the biome IDs.
	/// </summary>
	/// <value>The biome IDs.</value>
	public List<string> BiomeIds
	{
		get
		{
			return m_BiomeIds;
		}
		set
		{
			m_BiomeIds = value;
		}
	}
	
	/// <summary>
	/// Gets or sets the weather specific Ids
	/// </summary>
	/// <value>The weather IDs.</value>
	public List<string> WeatherIds
	{
		get
		{
			return m_WeatherIds;
		}
		set
		{
			m_WeatherIds = value;
		}
	}

	//------------------------------------------------------------------------/
	// Methods
	//------------------------------------------------------------------------/
	// Public
	/// <summary>
	/// Determines whether this instance is in the specified biome.
	/// </summary>
	/// <returns><c>true</c> if this instance is in biome the specified biomeId; otherwise, <c>false</c>.</returns>
	/// <param name="biomeId">Biome identifier.</param>
	public bool IsInBiome(string biomeId)
	{
		if (m_BiomeIds.Count == 0 || m_BiomeIds.Contains(biomeId))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gets the cell lane action in the given cell. Return NULL if there is no index.
	/// </summary>
	/// <returns>The cell action.</returns>
	/// <param name="localRowIndex">Local row index.</param>
	/// <param name="localLaneIndex">Local lane index.</param>
	public sLaneAction? GetCellAction(int localRowIndex, int localLaneIndex)
	{
		if (localRowIndex < m_LaneActions.Count && localLaneIndex < m_LaneActions[localRowIndex].Count)
		{
			return m_LaneActions[localRowIndex][localLaneIndex];
		}
		else
		{
			return null;
		}
	}

	//------------------------------------------------------------------------/
	// Methods
	//------------------------------------------------------------------------/
	// Private
	/// <summary>
	/// Deserialize the specified serialization.
	/// </summary>
	/// <param name="serialization">Serialization.</param>
	private void Deserialize(object serialization)
	{
		m_LaneActions.Clear();
		m_BiomeIds.Clear();
		m_Type = eType.STATIC;

		if (serialization is Hashtable)
		{
			Hashtable hash = serialization as Hashtable;

			foreach (string key in hash.Keys)
			{
				if (key == "lanes" && hash[key] is ArrayList)
				{
					ArrayList rows = hash[key] as ArrayList;
					foreach (System.Object lanes in rows)
					{
						if (lanes is ArrayList)
						{
							ArrayList array = lanes as ArrayList;
							List<sLaneAction> list = new List<ObstacleData.sLaneAction>();

							foreach (string str in array)
							{
								eAction action = eAction.FREE;
								float offset = 0f;

								// Parse action type and offset. Expected format "ACTION_TYPE,OFFSET".
								string[] parsedType = str.Split(new char[] {','});
								if (parsedType.Length > 0)
								{
									if (System.Enum.IsDefined(typeof(ObstacleData.eAction), parsedType[0]))
									{
										action = (eAction)System.Enum.Parse(typeof(ObstacleData.eAction), parsedType[0]);
									}
									else
									{
										m_ValidationInfo.AddError( "Obstacles: Unknown type of obstacle action '" + str + "' for obstacle '" + m_ObstacleId + "'.");
									}
								}
								if (parsedType.Length > 1)
								{
									if (!float.TryParse(parsedType[1], NumberStyles.Float, CultureInfo.InvariantCulture, out offset))
									{
										m_ValidationInfo.AddWarning("No height offset is defined for obstacle action '" + str + "' for obstacle '" + m_ObstacleId + "'.");
									}
								}

								list.Add(new ObstacleData.sLaneAction(action, offset));
							}

							m_LaneActions.Add(list);
						}
					}
				}
				else if (key == "biomes" && hash[key] is ArrayList)
				{
					foreach(string str in hash[key] as ArrayList)
					{
						m_BiomeIds.Add(str);
					}
				}
				else if (key == "weather" && hash[key] is ArrayList)
				{
					foreach(string str in hash[key] as ArrayList)
					{
						m_WeatherIds.Add(str);
					}
				}
				else if (key == "type" && hash[key] is string)
				{
					if (System.Enum.IsDefined(typeof(eType), hash[key].ToString()))
					{
						m_Type = (eType)System.Enum.Parse(typeof(ObstacleData.eType), hash[key].ToString());
					}
					else
					{
						m_ValidationInfo.AddError( "Obstacles: Unknown type of obstacle type '" + hash[key] + "' for obstacle '"+m_ObstacleId+"'");
						m_Type = ObstacleData.eType.STATIC;
					}

				}
				else if (key == "isEvent" && hash[key] is bool)
				{
					m_IsEventTrigger = (bool)hash[key];
				}
			}
		}
	}
}
