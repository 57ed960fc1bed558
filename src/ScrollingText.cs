/*
 * Scrolls a TextMesh horizontally within the world bounds of its BoxCollider2D, provided the text
 * is at least as wide as those bounds. A Timer drives the cycle: when a delay elapses,
 * TryScrolling decides whether to move. Update then shifts the text each frame until one of its
 * edges meets the matching limit, reverses or snaps back, and restarts the timer with the looping
 * delay. SetTextMaterial gives the text a shared material whose shader receives the limits as its
 * left and right positions.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class ScrollingText : MonoBehaviour
{
	private const string SHADER_SCROLLING_TEXT = "JalriZa/Banner/TextScrolling";

	private const string SHADER_SCROLLING_TEXT_CLIPHEIGHT = "JalriZa/Banner/TextScrollingClipHeight";

	private const string SHADER_PROPERTY_LEFT = "_PositionLeft";

	private const string SHADER_PROPERTY_RIGHT = "_PositionRight";

	[Header("Text Properties")]
	[SerializeField]
	private TextMesh m_TextMesh;

	private BoxCollider2D m_ScrollLimits;

	private Renderer m_TextAsset;

	private float m_ScrollLength;

	private bool m_IsScrolling;

	private bool m_IsInitialized;

	[Header("Scrolling Behaviour")]
	[SerializeField]
	private float m_InitialDelay = 2f;

	[SerializeField]
	private float m_LoopingDelay = 0.8f;

	[SerializeField]
	private float m_ScrollingSpeed = 1f;

	[SerializeField]
	private bool m_PingPong = true;

	/// <summary>
	/// -1 scrolls left and +1 scrolls right; SnapToStart always resets it to left.
	/// </summary>
	private int m_Direction = -1;

	private Vector3 m_TextPosition = Vector3.zero;

	private Timer m_ScrollingDelay = new Timer(0f);

	private Bounds Limits
	{
		get
		{
			if (m_ScrollLimits == null)
			{
				m_ScrollLimits = GetComponent<BoxCollider2D>();
			}
			return m_ScrollLimits.bounds;
		}
	}

	private Renderer TextAsset
	{
		get
		{
			if (m_TextAsset == null && m_TextMesh != null)
			{
				m_TextAsset = m_TextMesh.GetComponent<Renderer>();
			}
			return m_TextAsset;
		}
	}

	private void Update()
	{
		if (TextAsset != null && m_IsScrolling)
		{
			float num = Time.deltaTime * m_ScrollingSpeed * (float)m_Direction;
			// The step is clamped so that the text lands exactly on a limit. Example: with limits
			// 0 to 5 and text 8 wide starting at x 0 and moving left, it stops at -3, where its
			// right edge meets 5. Moving back right, it stops at 0.
			if (m_TextAsset.transform.position.x + num >= Limits.min.x)
			{
				m_IsScrolling = false;
				num = Limits.min.x - m_TextAsset.transform.position.x;
			}
			else if (m_TextAsset.transform.position.x + m_ScrollLength + num <= Limits.max.x)
			{
				m_IsScrolling = false;
				num = Limits.max.x - m_TextAsset.transform.position.x - m_ScrollLength;
			}
			m_TextPosition.x += num;
			UpdatePosition();
			// After a stop, ping-pong reverses direction while the other mode jumps back to the
			// start; in both cases the looping delay then runs.
			if (!m_IsScrolling)
			{
				if (m_PingPong)
				{
					m_Direction = -m_Direction;
				}
				else
				{
					SnapToStart();
				}
				m_ScrollingDelay.Start(m_LoopingDelay);
			}
		}
		// The timer ticks every frame, including while the text is not scrolling, so that its
		// elapsed delay can call TryScrolling.
		m_ScrollingDelay.Update();
	}

	/// <summary>
	/// Remeasures the text width and snaps back to the start; scrolling resumes only when the timer
	/// next fires.
	/// </summary>
	public void UpdateText(string text)
	{
		Initialize();
		if (TextAsset != null)
		{
			m_TextMesh.text = text;
			m_ScrollLength = TextAsset.bounds.size.x;
		}
		SnapToStart();
	}

	/// <summary>
	/// Halts the scroll and cancels any pending delay; OnScrollingDone restarts the cycle with the
	/// initial delay.
	/// </summary>
	public void OnScrollingStarted()
	{
		Initialize();
		m_IsScrolling = false;
		m_ScrollingDelay.Stop();
		SnapToStart();
	}

	public void OnScrollingDone()
	{
		Initialize();
		m_ScrollingDelay.Start(m_InitialDelay);
	}

	public void Initialize()
	{
		// Runs once only. The done callback installed here calls TryScrolling every time either
		// delay elapses.
		if (!m_IsInitialized)
		{
			m_IsInitialized = true;
			m_ScrollingDelay.m_OnDone = delegate
			{
				TryScrolling();
			};
			m_ScrollingDelay.Start(m_InitialDelay);
		}
	}

	/// <summary>
	/// The material is passed by ref. The first call creates it and writes the limits into it, and
	/// later calls given the same reference share that material without rewriting the limits.
	/// </summary>
	public void SetTextMaterial(ref Material sharedMaterial, bool clipHeight = false)
	{
		if (TextAsset != null)
		{
			if (sharedMaterial == null)
			{
				sharedMaterial = new Material(TextAsset.sharedMaterial);
				if (clipHeight)
				{
					sharedMaterial.shader = Shader.Find("JalriZa/Banner/TextScrollingClipHeight");
				}
				else
				{
					sharedMaterial.shader = Shader.Find("JalriZa/Banner/TextScrolling");
				}
				sharedMaterial.SetFloat("_PositionLeft", Limits.min.x);
				sharedMaterial.SetFloat("_PositionRight", Limits.max.x);
			}
			TextAsset.sharedMaterial = sharedMaterial;
		}
	}

	private void TryScrolling()
	{
		if (TextAsset != null)
		{
			m_ScrollLength = TextAsset.bounds.size.x;
		}
		// Scrolls only when the text is at least as wide as the limits; otherwise the text stays
		// put until the next delay.
		m_IsScrolling = m_ScrollLength >= Limits.size.x;
	}

	private void SnapToStart()
	{
		m_Direction = -1;
		m_TextPosition.x = 0f;
		UpdatePosition();
	}

	private void UpdatePosition()
	{
		if (m_TextMesh != null)
		{
			m_TextMesh.transform.localPosition = m_TextPosition;
		}
	}
}
