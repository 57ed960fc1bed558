/// <summary>
/// The popup version of the ember panel
/// </summary>
public class PopUpEmberUI : EmberUIController
{
	private const float EMBER_DECREASE_TIME = 0.5f;

	#region Unity Methods
	public void Update()
	{
		// Re-tallies whenever the manager's total differs from the displayed target while the
		// panel is active.
		if (m_EmberUI.TargetCount != EmberManager.Instance.CurrentEmbers && m_EmberUI.isActiveAndEnabled)
		{
			UpdateEmberCounter(EMBER_DECREASE_TIME);
		}
	}
	#endregion
}
