/*
 * View wrapper for a button that can be locked. Enabled switches the background sprite, collider,
 * on/off child objects and description color together, then passes the value to ValueEnabled,
 * which tints the value label. SetValue and SetIconSpriteName update content and then re-run the
 * optional AlignTools layout. Every optional reference is checked before use, so any of them may
 * be left unassigned.
 */
using UnityEngine;
public class dhUIButton : MonoBehaviour {
	private Transform m_cacheTransform;
	private GameObject m_cacheGameObject;
	public Transform cacheTransform {
		get { if(!m_cacheTransform) m_cacheTransform = transform; return m_cacheTransform; }
		protected set { m_cacheTransform = value; }
	}
	public GameObject cacheGameObject {
		get { if(!m_cacheGameObject) m_cacheGameObject = gameObject; return m_cacheGameObject; }
		protected set { m_cacheGameObject = value; }
	}
	public UISprite m_bgSprite;
	public UISprite m_iconSprite;
	public UILabel m_valueLabel;
	public Collider2D m_collider;
	public string m_normalSpriteName;
	public string m_lockSpriteName;
	public Color m_normalColor;
	public Color m_lockColor;
	public AlignTools m_alignTools;
	public GameObject m_onObject;
	public GameObject m_offObject;
	public UILabel m_descLabel;
	public Color m_descNormalColor;
	public Color m_descLockColor;
	private bool m_enalbed = true;

	[HideInInspector]
	public bool EnabledColor = true;

	public bool Enabled {
		get { 
			return m_enalbed; 
		}
		// The setter applies all visuals even when the value is unchanged.
		set {
			if(m_bgSprite) {
				m_bgSprite.spriteName = value ? m_normalSpriteName : m_lockSpriteName;
			}

			if(m_collider) {
				m_collider.enabled = value;
			}

			if(m_onObject) {
				m_onObject.SetActive(value);
			}
			if(m_offObject) {
				m_offObject.SetActive(!value);
			}
			if(m_descLabel) {
				m_descLabel.color = value ? m_descNormalColor : m_descLockColor;
			}

			// Enabling or disabling the button also resets the value label tint through
			// ValueEnabled.
			ValueEnabled = value;
			m_enalbed = value;
		}
	}

	private bool m_valueEnalbed = true;
	public bool ValueEnabled {
		get { 
			return m_valueEnalbed; 
		}
		set {
			if(m_valueLabel) {
				// With EnabledColor false, the label keeps m_normalColor even when disabled; only
				// disabled with EnabledColor true gives m_lockColor.
				m_valueLabel.color = value ? m_normalColor : EnabledColor ? m_lockColor : m_normalColor;
			}
			m_valueEnalbed = value;
		}
	}

	public void SetValue ( string value ) {
		if(m_valueLabel) {
			m_valueLabel.text = value;
		}

		if(m_alignTools) {
			m_alignTools.SetAllign();
		}
	}
	
	public void SetIconVisible ( bool b ) {
		if(m_iconSprite) {
			m_iconSprite.cachedGameObject.SetActive(b);
		}
	}
	
	public void SetIconSpriteName ( string s ) {
		if(m_iconSprite) {			
			m_iconSprite.spriteName = s;
			// Resizes the icon to the atlas sprite's own size so alignment uses its real
			// dimensions.
			m_iconSprite.width = m_iconSprite.GetAtlasSprite().width;
			m_iconSprite.height = m_iconSprite.GetAtlasSprite().height;
		}

		
		if(m_alignTools) {
			m_alignTools.SetAllign();
		}
	}

	/// <summary>
	/// Unlike Enabled, this leaves m_enalbed and the other visuals alone. The lock sprite and a
	/// disabled collider result if b is true or the button is disabled.
	/// </summary>
	public void SetLock(bool b) {
		if(m_bgSprite) {
			m_bgSprite.spriteName = b == false && Enabled ? m_normalSpriteName : m_lockSpriteName;
		}
		if(m_collider) {
			m_collider.enabled = b == false && Enabled;
		}
	}
}
