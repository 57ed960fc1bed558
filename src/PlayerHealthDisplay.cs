/*
 * Builds and drives the row of heart elements on the player's health panel. Initialize builds the
 * row once, cloning the serialised template heart leftward to maxHealth elements and shifting the
 * panel to centre them. RefreshDisplay fills hearts starting from the left. A ride intro shows the
 * panel and, when that show completes, reveals armour with a stagger. ReplenishHearts tweens the
 * given sprites onto hearts, then refreshes the display and destroys the sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;
using JalriZa.Extensions;

/// <summary>
/// The in-game health display.
/// </summary>
public class PlayerHealthDisplay : UIPanel
{
    protected const float SPACE_BETWEEN_ELEMENTS = 15;
    protected const float DEFAULT_SCREEN_WIDTH = 1024.0f;

    private const float SHOW_DELAY = 0.5f;
    #region Member Data
    private List<LandanoSprite> m_ReplenishedHeartSprites = new List<LandanoSprite>();
    #endregion

    #region Serialised Data Members
    [SerializeField] protected PlayerHealthUIElement m_PlayerHealthUIElement = null;
    #endregion

    protected List<PlayerHealthUIElement> m_HeartUIElements = null;

    /// <summary>
    /// Only the first call builds the row, and later calls change nothing. The template stays at
    /// index 0 as the rightmost heart. Each clone is placed left of the previous one by that
    /// heart's renderer width plus SPACE_BETWEEN_ELEMENTS. The highest indexes, the leftmost
    /// hearts, get the enhancement flag: maxHealth 5 with 2 enhancements flags indexes 3 and 4. The
    /// template is flagged only when every heart is an enhancement.
    /// </summary>
    public void Initialize(int maxHealth, int nbHeartEnhancements)
    {
        if (m_HeartUIElements == null)
        {
            m_HeartUIElements = new List<PlayerHealthUIElement>();

            m_PlayerHealthUIElement.Initialize(nbHeartEnhancements == maxHealth);
            m_HeartUIElements.Add(m_PlayerHealthUIElement);
            for (int i = 1; i < maxHealth; i++)
            {
                PlayerHealthUIElement newUIElement = Object.Instantiate(m_PlayerHealthUIElement);
                newUIElement.name = m_PlayerHealthUIElement.name;
                newUIElement.transform.parent = transform;
                Vector3 newPosition = m_HeartUIElements[m_HeartUIElements.Count - 1].transform.position;
                newPosition.x -= m_HeartUIElements[m_HeartUIElements.Count - 1].RendererWidth;
                newPosition.x -= SPACE_BETWEEN_ELEMENTS;
                newUIElement.transform.position = newPosition;
                newUIElement.Initialize(i>= maxHealth - nbHeartEnhancements);
                m_HeartUIElements.Add(newUIElement);
                
            }
            CentreHealthDisplay();
        }
    }

    public void ShowDisplay(bool immediate=false)
    {		
        if (immediate)
        {
            Show(true, true);
        }
        else
        {
            this.StartStoppableCoroutine(GenericFunctions.DelayedCallback(1f, () =>
            {
                Show(true, true);
            }),
            true);
        }
    }

    public void RefreshDisplay(int currentHealth, int currentArmours =0)
    {
        // j counts from the last index, the leftmost heart, rightward. For example, 5 hearts with
        // health 3 fill indexes 4, 3 and 2 and leave 1 and 0 empty. Armour follows the same
        // left-to-right order.
        int j = 0;
        for (int i = m_HeartUIElements.Count - 1; i >= 0; i--)
        {
            m_HeartUIElements[i].UpdateHeartState((j < currentHealth), (j < currentArmours));
            j++;
        }
    }
	
	public void RideIntro()
	{
		// OnRideIntroPanelComplete clears this delegate on the first completion that is not
		// hidden, so armour is staggered once per intro.
		m_PanelAnimationCompleteDelegate = OnRideIntroPanelComplete;
		Show(true, true);
	}

	public void EndRideIntro()
	{
		Hide(true, true);
        for (int i = 0; i < m_HeartUIElements.Count; i++)
        {
            m_HeartUIElements[i].HideShine();
        }
	}

    /// <summary>
    /// Sprite i is reparented to the i-th heart from the left (index Count−1−i) and tweened there
    /// over 0.75 s, keeping its own z. Only as many sprites as there are hearts are moved. The last
    /// one's tween names OnReplenishHeartsDone as its completion message on this GameObject. The
    /// fade coroutine starts alongside the tweens, even for an empty list.
    /// </summary>
    public void ReplenishHearts(List<LandanoSprite> hearts)
    {
        if (hearts.Count >0)
        {
            m_ReplenishedHeartSprites = hearts;

            Vector3 newPosition = Vector3.zero;
            Hashtable hashArgs = new Hashtable();
            hashArgs.Add("position", newPosition);
            hashArgs.Add("time", 0.75f);
            hashArgs.Add("easetype", iTween.EaseType.easeOutQuad);
            for (int i = 0; i < Mathf.Min(hearts.Count, m_HeartUIElements.Count); i++)
            {
                hearts[i].transform.parent = m_HeartUIElements[m_HeartUIElements.Count - 1 - i].transform;
                newPosition = m_HeartUIElements[m_HeartUIElements.Count - 1 - i].transform.position;
                newPosition.z = hearts[i].transform.position.z;
                hashArgs["position"] = newPosition;
                if (i == hearts.Count - 1)
                {
                    System.Action callback = OnReplenishHeartsDone;
                    hashArgs.Add("oncomplete", callback.Method.Name);
                    hashArgs.Add("oncompletetarget", gameObject);
                }
                iTween.MoveTo(hearts[i].gameObject, hashArgs);
            }
        }
        StartCoroutine(FadeExtensions.FadeLandanoSprites(hearts, 0.75f, 0f));
    }
    /// <summary>
    /// The midpoint of the row is found from the leftmost heart's minimum x and the rightmost
    /// heart's maximum x. For example, a minX of −100 and a maxX of 20 give a midpoint of −40, so
    /// the panel moves by +40. m_DisplayedPosition shifts by the same amount, so later shows keep
    /// the row centred.
    /// </summary>
    private void CentreHealthDisplay()
    {
        if(m_HeartUIElements.Count>0)
        {
            float minX = m_HeartUIElements[m_HeartUIElements.Count - 1].RendererMin.x;            
            float maxX = m_HeartUIElements[0].RendererMax.x;
            float width = maxX - (maxX - minX) *0.5f;
            transform.position -= new Vector3(width,0,0);
            m_DisplayedPosition -= new Vector3(width, 0, 0);
        }
    }

	private void OnRideIntroPanelComplete(bool isHidden)
	{
		if (!isHidden)
		{
			m_PanelAnimationCompleteDelegate = null;
			// The delay is (Count − i) × SHOW_DELAY, so with 5 hearts index 0, the template, waits
			// 2.5 s and index 4 waits 0.5 s.
			for (int i = 0; i < m_HeartUIElements.Count; i++)
			{
				// Armor shows with a stagger: the leftmost heart waits the longest, and the
				// template heart waits SHOW_DELAY.
				m_HeartUIElements[i].ShowArmor((m_HeartUIElements.Count - i)* SHOW_DELAY);				
			}
		}
	}

    /// <summary>
    /// Fills as many hearts from the left as sprites were replenished, with no armour shown, and
    /// then destroys those sprites.
    /// </summary>
    private void OnReplenishHeartsDone()
    {
        RefreshDisplay(m_ReplenishedHeartSprites.Count, 0);
        for (int i = 0; i < m_ReplenishedHeartSprites.Count; i++)
        {
            Destroy(m_ReplenishedHeartSprites[i].gameObject);
        }
        m_ReplenishedHeartSprites = null;
    }
}
