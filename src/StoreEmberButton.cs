/*
 * Buys a character with embers from a store button. Initialize stores the price, writes it to the
 * label and hooks the button's fire event to BuyCharacter. With enough embers, BuyCharacter
 * purchases the character, spends the embers and notifies observers with the pack name; otherwise
 * it opens the ember store popup. OnDestroy unhooks the handler.
 */
using JalriZa.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class StoreEmberButton : Subject
{
	#region Serialized Fields

	[SerializeField]
	protected UIButton m_BuyButton = null;
	[SerializeField]
	protected TextMesh m_EmberText = null;
	[SerializeField]
	protected Renderer m_EmberAsset = null;
	[SerializeField]
	protected AdjustToCenter m_AdjustVisuals = null;

	#endregion

	#region Member Variables

	protected int m_EmberAmount = 0;
	protected string m_PackName = string.Empty;
	protected float m_EmberOffset = 40.0f;

	#endregion

	#region Properties

	public UIButton EmberButton { get { return m_BuyButton; } }

	#endregion

	public StoreEmberButton() { }

	protected override void OnDestroy()
	{
		if (m_BuyButton != null)
		{
			// Unhooks the handler so the button stops calling this destroyed component.
			m_BuyButton.ButtonFiredResponse -= BuyCharacter;
		}

		base.OnDestroy();
	}

	public void Initialize(int emberAmount, eCharacterId characterId)
	{
		m_EmberAmount = emberAmount;

		// The amount is stored first because AdjustVisuals writes m_EmberAmount into the label.
		AdjustVisuals();

		if (m_BuyButton != null)
		{
			m_BuyButton.ButtonFiredResponse += BuyCharacter;
		}

		// Until this runs, m_PackName stays empty, so a press does nothing.
		m_PackName = (string)characterId;
	}

	public void BuyCharacter()
	{
		if (!string.IsNullOrEmpty(m_PackName))
		{
			// A balance equal to the price is enough; for example, a price of 40 with 40 embers
			// buys.
			if (m_EmberAmount <= EmberManager.Instance.CurrentEmbers)
			{
				((eCharacterId)m_PackName).PurchaseCharacterWithEmbers();

				EmberManager.Instance.SpendEmbers(m_PackName, m_EmberAmount, 1);

				NotifyObservers(m_PackName);
			}
			else
			{
				FlowManager.Instance.TriggerAction("GO_TO_EMBER_STORE_POPUP");
			}
		}
	}

	private void AdjustVisuals()
	{
		if (m_EmberText != null)
		{
			m_EmberText.text = m_EmberAmount.ToString();
		}

		if (m_AdjustVisuals != null)
		{
			// Runs after the label text changes, so the adjustment sees the new amount.
			m_AdjustVisuals.AdjustVisuals();
		}
	}
}
