/*
 * Lets the user drag this transform horizontally and fling it, keeping x within [minX, maxX].
 * While pressed, each NGUI drag delta becomes a one-frame move. The latest drag speed is
 * remembered and decays while the finger rests. On release it becomes an inertial speed that
 * shrinks linearly to zero. Only x moves the object; y and z stay as they are.
 */
using UnityEngine;

public class dhUIWidgetLimitPosition : MonoBehaviour {

	public float minX = -1280;
	public float maxX;

	private Transform m_cachedTransform;
	public Transform cachedTransform
	{
		get
		{
			if (m_cachedTransform == null)
			{
				m_cachedTransform = transform;
			}

			return m_cachedTransform;
		}
	}

	private bool isPressed;

	private Vector2 m_moveSpeed = Vector2.zero;
	/// <summary>
	/// Speed carried into the fling on release: it follows the latest drag while dragging and
	/// decays when the finger holds still.
	/// </summary>
	private Vector3 m_springMoveSpeed = Vector3.one;

	/// <summary>
	/// Speed lost per second: at 60 fps, a release speed of 20 falls by about 0.83 a frame and
	/// stops after about 24 frames and some 240 units.
	/// </summary>
	private float m_decelerateSpeed = 50f;
	
	// Update is called once per frame
	void Update () 
	{	
		if(this.isPressed)
		{
			// A near-zero speed means no OnDrag arrived since the last frame, so the remembered
			// fling speed bleeds off instead of being refreshed.
			if(Vector3.Magnitude(m_moveSpeed) < 0.1f)
			{
				if(Mathf.Sign(m_springMoveSpeed.x) > 0.0f) 
				{
					m_springMoveSpeed.x = Mathf.Max(0.0f, m_springMoveSpeed.x - m_decelerateSpeed * Time.deltaTime);
				}
				else 
				{
					m_springMoveSpeed.x = Mathf.Min(0.0f, m_springMoveSpeed.x + m_decelerateSpeed * Time.deltaTime);
				}

				if(Mathf.Sign(m_springMoveSpeed.y) > 0.0f) 
				{
					m_springMoveSpeed.y = Mathf.Max(0.0f, m_springMoveSpeed.y - m_decelerateSpeed * Time.deltaTime);
				}
				else 
				{
					m_springMoveSpeed.y = Mathf.Min(0.0f, m_springMoveSpeed.y + m_decelerateSpeed * Time.deltaTime);
				}
				
			}
			else
			{
				m_springMoveSpeed = m_moveSpeed;
			}
		}
		else
		{

			// Each axis moves toward zero and stops there without changing sign; a zero speed
			// stays zero because Mathf.Sign(0) is 1.
			if(Mathf.Sign(m_moveSpeed.x) > 0.0f) 
			{
				m_moveSpeed.x = Mathf.Max(0.0f, m_moveSpeed.x - m_decelerateSpeed * Time.deltaTime);
			}
			else 
			{
				m_moveSpeed.x = Mathf.Min(0.0f, m_moveSpeed.x + m_decelerateSpeed * Time.deltaTime);
			}

			if(Mathf.Sign(m_moveSpeed.y) > 0.0f) 
			{
				m_moveSpeed.y = Mathf.Max(0.0f, m_moveSpeed.y - m_decelerateSpeed * Time.deltaTime);
			}
			else 
			{
				m_moveSpeed.y = Mathf.Min(0.0f, m_moveSpeed.y + m_decelerateSpeed * Time.deltaTime);
			}
		}

		// The speed is a per-frame offset, not scaled by deltaTime.
		cachedTransform.localPosition = new Vector3(Mathf.Clamp(cachedTransform.localPosition.x + m_moveSpeed.x,minX,maxX), cachedTransform.localPosition.y, cachedTransform.localPosition.z);

		if(this.isPressed)
		{
			// While pressed, each drag delta is applied once, so holding still does not keep the
			// object moving.
			m_moveSpeed = Vector2.zero;
		}

	}

	void OnPress (bool isPressed) 
	{
		if(!isPressed) 
		{
			// Release starts the fling with the remembered speed, and press clears it so a new
			// drag starts from rest.
			m_moveSpeed = m_springMoveSpeed;
		}
		else
		{
			m_springMoveSpeed = Vector3.zero;
		}

		this.isPressed = isPressed;
	}

	void OnDrag (Vector2 delta) 
	{
		// The object moves by 80% of each drag delta.
		m_moveSpeed = delta * 0.8f;
	}
}
