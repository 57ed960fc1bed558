using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// View used to simulate a play of a selected biome and a choice 
/// of sequence of segments.
/// </summary>
public class SegmentSelectionView : View
{
    /// <summary>
    /// List of Keys used for this view.
    /// </summary>
    public const string PARAM_KEY_CENTERED_CHARACTER    = "CenteredCharacter";

    [Header("Biome Selection")]
    [SerializeField]
	private UIPanel           	  m_BiomePanel  	= null;
    [SerializeField]
    private List<UIButton> m_Biomes = null;

    [Header("Segment Selection")]
    [SerializeField]
    private UIPanel                 m_SegmentPanel  = null;
    [SerializeField]
    private GameObject              m_Template      = null;
    [SerializeField]
    private Transform               m_RootAnchor    = null;
    [SerializeField]
    private List<Transform>         m_SegmentAnchors= null;
    [SerializeField]
    private UIButton                m_AddButton     = null;
    [SerializeField]
    private UIButton                m_NextButton    = null;

    [SerializeField]
    private UIButton                m_NoSegmentsButton = null;

    /// <summary>
    /// Member variables used to store the selected biome.
    /// </summary>
    private eBiomeId m_SelectedBiome = eBiomeId.DESERT;

    /// <summary>
    /// List containing the segments available based on the selected biome.
    /// </summary>
    private List<Segment> m_AvailableSegments       = new List<Segment>();

    /// <summary>
    /// List used to keep track of the current segment ids available.
    /// This is used for initialization of the dropdowns.
    /// </summary>
    private List<string>  m_AvailableSegmentIds     = new List<string>();

    /// <summary>
    /// Variable used to select which character the user was looking at.
    /// At the start the biome is displayed, if the user hasn't select prior, 
    /// it will return the Lily character.
    /// </summary>
    private eCharacterId  m_CurrentCharacter        = eCharacterId.LILY;

	/// <summary>
	/// Called when an observed subject notifies this view.
	/// </summary>
	public override void OnNotify(ISubject subject, object args) 
	{
		// Every UIButton this view observes is treated as a biome button, so its action key must
		// be a biome id string.
		base.OnNotify(subject, args);

        if (subject is UIButton && (subject as UIButton).IsFired(subject, args))
        {
            OnBiomeSelection((subject as UIButton).m_ActionKey);
        }
	}

    /// <summary>
    /// Overridden function called when the view is loaded by the 
    /// view manager.
    /// </summary>
    /// <param name="parameters">
    /// Parameters held by a dictionary which are passed by the sender of the transition
    /// request.
    /// For the contents of the parameters uses the constants provided by this class.
    /// </param>
    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        // Gets the current character selected from the parameters.
        if (parameters.ContainsKey(PARAM_KEY_CENTERED_CHARACTER))
        {
            // The parameter value is turned to a string before the cast to eCharacterId, so any
            // value whose ToString gives a character id works.
            m_CurrentCharacter = (eCharacterId)parameters[PARAM_KEY_CENTERED_CHARACTER].ToString();
        }
        
        // Register every biome button to be called on notify.
        foreach (UIButton biome in m_Biomes)
        {
            // Observers are added on every load, so a view loaded twice gets each biome
            // notification twice.
            biome.RegisterObserver(this);
        }

        // Register the two buttons in the bottom.
        m_AddButton.ButtonFiredResponse     += OnAdd;
        // Handlers are added with += each load and never removed here, so repeated loads fire
        // OnAdd and OnStart more than once per press.
        m_NextButton.ButtonFiredResponse    += OnStart;

        // Register the No Segments button.
        m_NoSegmentsButton.ButtonFiredResponse += OnStartNoSegments;

        // Show the biome panel.
        m_BiomePanel.Show();
    }

	/// <summary>
	/// Called upon a click to compact the segment list after a removal.
	/// </summary>
	public void OnClick()
	{
        // Move any children to the top of the list.
        for (int i = 0; i < m_SegmentAnchors.Count; ++i)
        {
            // An empty anchor ends the compaction only when the next anchor is also empty;
            // otherwise the next item is pulled up into it.
            if (m_SegmentAnchors[i].childCount == 0)
            {
                if (!MoveItemUp(i))
                {
                    break;
                }
            }
            else
            {
                Transform child = m_SegmentAnchors[i].GetChild(0);
                if (!child.gameObject.activeSelf)
                {
                    // A deactivated dropdown marks a removal; it is destroyed and the items below
                    // shift up one anchor.
                    Destroy(child.gameObject);

                    // Destroy is deferred to the end of the frame, so the old child still counts
                    // until then while the next item is moved in.
                    if (!MoveItemUp(i))
                    {
                        break;
                    }
                }
            }
        }

        // Re activate the add segments button.
        if (!m_AddButton.gameObject.activeSelf)
        {
            // After a removal at least one anchor is free again, so adding is possible.
            m_AddButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Called when the user selects one of the biomes.
    /// </summary>
    /// <param name="biomeId">
    /// String containing the biome id.
    /// </param>
    private void OnBiomeSelection(string biomeId)
    {
        // Hide the biome panel upon selecting it.
        m_BiomePanel.Hide();

        // Define the selected biome.
        m_SelectedBiome = (eBiomeId)(biomeId);

        // List of obstacle ids to filter.
        List<string> obstacleIds = new List<string>();
        // The three obstacle types are merged into one id list; a segment matches the biome if it
        // contains any of these obstacles.
        ObstacleManager.Instance.FilterBiomeObstacles(biomeId, ObstacleData.eType.STATIC)
            .ForEach(x => obstacleIds.Add(x.ObstacleId));
        ObstacleManager.Instance.FilterBiomeObstacles(biomeId, ObstacleData.eType.DYNAMIC)
            .ForEach(x => obstacleIds.Add(x.ObstacleId));
        ObstacleManager.Instance.FilterBiomeObstacles(biomeId, ObstacleData.eType.SIDE_SCROLLING)
            .ForEach(x => obstacleIds.Add(x.ObstacleId));

        // Filter the segment manager segments based on the selected biome.
        m_AvailableSegments = SegmentManager.FilterSegmentsContainingObstacles(
            SegmentManager.Instance.Segments, obstacleIds);

        // Sorts the segments alphabetically.
        m_AvailableSegments.Sort(SortAlphabetically);

        // Convert list of available segments to available segment ids.
        m_AvailableSegmentIds.Clear();
        m_AvailableSegments.ForEach(x => m_AvailableSegmentIds.Add(x.SegmentId));

        // Create a dropdown for the segment panel.
        CreateDropdown(m_SegmentAnchors[0], true);

        // Show the segment panel.
        m_SegmentPanel.Show();
    }

    /// <summary>
    /// Method called upon selecting the add button.
    /// </summary>
    private void OnAdd()
    {
        // i counts anchors visited up to and including the one that got the new dropdown.
        int i = 0;
        foreach (Transform trans in m_SegmentAnchors)
        {
            i++;
            // The first empty anchor receives the new dropdown, which keeps the filled anchors
            // contiguous from the top.
            if (trans.childCount == 0)
            {
                // Instantiate the dropdown object.
                CreateDropdown(trans);

                break;
            }
        }

        // Hide the button if maximum amount is reached.
        if (i == m_SegmentAnchors.Count)
        {
            // With 5 anchors, filling the fifth leaves i at 5, so the button hides; it also hides
            // if every anchor was already full.
            m_AddButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Method called upon the users pressing in the start button.
    /// </summary>
    private void OnStart()
    {
        // Define the character.
        eCharacterId        characterId = m_CurrentCharacter;
        // The ride is built for the character passed in on load, or LILY when none was given.
        CharacterData       character   = new CharacterData(m_CurrentCharacter);

        // Generate a ride definition based on this data.
        RideDefinition rideDefinition = RideDefinition.CreateRide(characterId, character,
            new List<eBiomeId> { m_SelectedBiome }, false, false, false, false);

        // Define the looping segments.
        rideDefinition.LoopingSegments = new List<Segment>();
        // Dropdowns are read in hierarchy order, which is anchor order, so the loop follows the
        // list top to bottom.
        Dropdown[] dropdowns = m_RootAnchor.GetComponentsInChildren<Dropdown>();
        foreach (Dropdown menu in dropdowns)
        {
            // The selected option text is matched back to a segment by id; a text with no match
            // adds null.
            rideDefinition.LoopingSegments.Add(
                m_AvailableSegments.Find(x => x.SegmentId == menu.options[menu.value].text));
        }

        // Dictionary containing the parameters.
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // The ride is passed under the key "RideDefinition"; the receiving view must read the same
        // key.
        parameters.Add("RideDefinition", rideDefinition);

        // Trigger the play view in the flow manager.
        FlowManager.Instance.TriggerAction("PLAY", parameters, null, LoadSceneMode.Additive);
    }
    
    /// <summary>
    /// Method called upon the users pressing the No segment button.
    /// </summary>
    private void OnStartNoSegments()
    {
        // Define the character.
        eCharacterId        characterId = m_CurrentCharacter;
        // Same as OnStart but leaves LoopingSegments unset, so the ride uses its default segment
        // choice.
        CharacterData       character   = new CharacterData(m_CurrentCharacter);

        // Generate a ride definition based on this data.
        RideDefinition rideDefinition = RideDefinition.CreateRide(characterId, character,
            new List<eBiomeId> { m_SelectedBiome }, false, false, false, false);

        // Dictionary containing the parameters.
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("RideDefinition", rideDefinition);

        // Trigger the play view in the flow manager.
        FlowManager.Instance.TriggerAction("PLAY", parameters, null, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Method used to create a dropdown based on the template and the available 
    /// segments.
    /// </summary>
    /// <param name="parent">
    /// Parent transform in which the dropdown will be created.
    /// </param>
    /// <param name="hideRemoveButton">
    /// Boolean indicating if the remove button should appear or not.
    /// If it should not appear, it will simply be hidden.
    /// </param>
    private void CreateDropdown(Transform parent, bool hideRemoveButton = false)
    {
        // Create the updropdown object.
        GameObject updropdown = GameObject.Instantiate(m_Template);
        // The template is kept inactive in the scene, so each copy must be switched on.
        updropdown.gameObject.SetActive(true);

        // Set the parent.
        SetNewParent(updropdown, parent);

        // Get the dropdowns.
        Dropdown dropdown   = updropdown.GetComponentInChildren<Dropdown>();

        // Pre-populate the dropdown with the segments.
        dropdown.ClearOptions();
        // Options come from m_AvailableSegmentIds, which is filled only after a biome is chosen.
        dropdown.AddOptions(m_AvailableSegmentIds);

        if (hideRemoveButton)
        {
            // Get the buttons.
            Button remove       = updropdown.GetComponentInChildren<Button>();
            // The first Button under the template is assumed to be the remove button.
            remove.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Method used to move the itens up towards the beginning of the 
    /// list upon removal.
    /// </summary>
    /// <param name="current">
    /// Current index on the segment panel loop.
    /// </param>
    /// <returns>
    /// Indicates if the loop should continue or not.
    /// </returns>
    private bool MoveItemUp(int current)
    {
        // Next index.
        int next = current + 1;

        // Set the next child to our parents.
        if (next < m_SegmentAnchors.Count)
        {
            // If there are no childs in the next, it means the end was reached.
            if (m_SegmentAnchors[next].childCount == 0)
            {
                // An empty next anchor means no more items below, so compaction can stop.
                return false;
            }
            else
            {
                // Get the first child of the next.
                Transform nextChild = m_SegmentAnchors[next].GetChild(0);

                // Set the new parent.
                SetNewParent(nextChild.gameObject, m_SegmentAnchors[current]);
            }
        }

        // Returning true past the last anchor lets the loop end on its own count.
        return true;
    }

    /// <summary>
    /// Set the new parent for the child and reset the position.
    /// </summary>
    /// <param name="child">
    /// Child in which we want to reset the position.
    /// </param>
    /// <param name="parent">
    /// The new parent we want to sent the child to.
    /// </param>
    private void SetNewParent(GameObject child, Transform parent)
    {
        // Set the next childs parent to our parent.
        child.transform.SetParent(parent);

        // We want this to be at the 0,0,0 of our parent.
        child.transform.localPosition = Vector3.zero;

        // Need also to update the UI transform.
        RectTransform rectTransform = child.GetComponent<RectTransform>();
        // Set on the RectTransform too so UI layout places the item at the anchor origin.
        rectTransform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Method used to sort the segments alphabetically.
    /// </summary>
    /// <param name="segmentA">
    /// Segment A that want to compare.
    /// </param>
    /// <param name="segmentB">
    /// Segment B that we want to compare.
    /// </param>
    /// <returns>
    /// Returns a number based on comparison for sorting purposes.
    /// Returns 1 if A is higher than B.
    /// Returns 0 if A is equal to B.
    /// Returns -1 if A is lower than B.
    /// </returns>
    private static int SortAlphabetically(Segment segmentA, Segment segmentB)
    {
        // If either is null, we can't sort them.
        if (segmentA == null || segmentB == null)
        {
            // Null segments compare equal, leaving their order among others undefined.
            return 0;
        }

        // Compare them using string comparisson on id.
        return segmentA.SegmentId.CompareTo(segmentB.SegmentId);
    }
}
