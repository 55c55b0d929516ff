/*
 * Flips a UISprite through a list of sprite names on a timer, each name being prefix plus a list
 * entry. Update counts down the frame duration and steps to the next name. When the index wraps to
 * 0, it counts a loop and may call Stop. Play and Stop both reset the index and the loop count.
 */
using UnityEngine;

public class AutoNguiSpriteAnim : MonoBehaviour
{
    /// <summary>
    /// PlayMode 등록이 되어 있지 않다면, Once와 같은 형태
    /// </summary>
    public enum PlayMode
    {
        Once = 0,
        Auto,   // 최초 실행
        Loop,
    }


    public PlayMode m_playMode = PlayMode.Auto;

    public int LoopCount = -1;

	public bool IsPlaying { get { return m_isPlaying; } }

	public void Start()
	{
        if (m_playMode == PlayMode.Auto)
        {
            m_isPlaying = true;
        }
		targetSprite = GetComponent<UISprite>();
		currentIndex = 0;
        // With no default name, the first frame is shown at start; otherwise the default name is
        // shown until playback replaces it.
        if(defaultSpriteName == string.Empty && spriteList.Length > 0)
		    targetSprite.spriteName = prefix + spriteList[currentIndex];
        else
            targetSprite.spriteName = defaultSpriteName;
        targetSprite.MakePixelPerfect();
    }
	
	public void Update () {
        if (m_isPlaying)
        {
            m_currentTime -= Time.deltaTime;
            if (m_currentTime < 0f)
            {
                if (spriteList.Length > 0)
                {
                    currentIndex++;
                    if (spriteList.Length <= currentIndex)
                    {
                        currentIndex = 0;
                        m_loopCount++;
                        // Once stops on the first wrap. Loop stops only when LoopCount is positive
                        // and exceeded, so LoopCount 2 stops on the third wrap. Auto never stops
                        // here.
                        if (m_playMode == PlayMode.Once || (LoopCount > 0 && m_playMode == PlayMode.Loop && m_loopCount > LoopCount))
                        {
                            Stop();
                            return;
                        }
                    }

                    targetSprite.spriteName = prefix + spriteList[currentIndex];
                    targetSprite.MakePixelPerfect();
                }

                // speed is in milliseconds per frame, so speed 100 gives 0.1 seconds per frame.
                m_currentTime = speed / 1000;
            }
            
        }
    }
    public string defaultSpriteName = string.Empty;
    public bool isHide;
    public string prefix;
    public string[] spriteList;
    public float speed;
    public int currentIndex;
    private UISprite targetSprite;
    private int m_loopCount;
    private bool m_isPlaying;
    private float m_currentTime;

    public void Play()
    {
        currentIndex = 0;
        m_loopCount = 0;
        m_isPlaying = true;
        if (isHide)
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The default sprite is restored only when one is named; otherwise the current frame stays
    /// shown.
    /// </summary>
    public void Stop()
    {
        currentIndex = 0;
        m_loopCount = 0;
        m_isPlaying = false;
        if (defaultSpriteName != string.Empty)
        {
            targetSprite.spriteName = defaultSpriteName;
            targetSprite.MakePixelPerfect();
        }

        if (isHide)
        {
            gameObject.SetActive(false);
        }
    }
}
