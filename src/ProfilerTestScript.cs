/*
 * Draws an immediate-mode debug panel of on/off buttons that show or hide battle and UI objects
 * while profiling. Each OnGUI call resets the layout cursor, then walks a fixed list of targets; a
 * target that does not exist gets no button and takes no space, so the buttons below move up. Most
 * buttons read the object's current active state to pick their label; the unit button instead
 * remembers its own state in unitShow.
 */
using UnityEngine;
using Lorneren;

public class ProfilerTestScript : MonoBehaviour
{

    protected GUIStyle style;

	//	표시 여부 테스트용 UI
    public GameObject TopUI;
    public GameObject BottomUI;
    /// <summary>
    /// Targets are assigned in the Inspector; any left empty is skipped in OnGUI.
    /// </summary>
    public GameObject EffectUI;
	public GameObject ChatUI;
	public GameObject Alert;
	public GameObject PVPUI;

	//	UI 위치와 크기 
    protected int buttonWidth = 200;
    /// <summary>
    /// Buttons are 200 by 80 pixels; each slot advances StartY by two YLableStep (100), leaving a
    /// 20-pixel gap.
    /// </summary>
    protected int buttonHeight = 80;
    
    /// <summary>
    /// Layout cursor moved down as buttons are drawn; reset from XStartPos and YStartPos on every
    /// OnGUI call.
    /// </summary>
    protected float StartY = 20;
    protected float StartX = 10;

    protected float XStartPos = 10;
    protected float YStartPos = 10;

    protected float XButtonStep = 220;
    protected float YButtonStep = 90;
    protected float YLableStep = 50;

	//	BattleUnit 에 한꺼번에 On/Off
    bool unitShow = true;

    /// <summary>
    /// Must run at the start of every OnGUI pass; OnGUI is called several times per frame (layout
    /// and repaint at least), and without the reset the buttons would drift further down on each
    /// call.
    /// </summary>
    public void UpdateToStartPos()
    {
        StartY = YStartPos;
        StartX = XStartPos;
    }


    void OnGUI()
    {
        UpdateToStartPos();
        
        // Example: with a battle stage present, its four buttons sit at y = 10, 110, 210 and 310,
        // and the GameLayer button at 410.
        if (BattleStage.HasInstance)
        {
            if (BattleStage.Instance.gameObject.activeSelf)
            {
                // The label shows the action a click will take; the state is read again on the
                // next pass, so it updates after the click.
                if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "BattleStage Off"))
                {
                    BattleStage.Instance.gameObject.SetActive(false);
                }
            }
            else
            {
                if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "BattleStage On"))
                {
                    BattleStage.Instance.gameObject.SetActive(true);
                }
            }
            StartY += YLableStep; StartY += YLableStep;
        }

        // Hides or shows every player and enemy unit together. Its label follows unitShow, which
        // only this button changes.
        if (BattleStage.HasInstance)
        {
            if (unitShow)
            {
                if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "BattleStage Off"))
                {
                    unitShow = false;
                    foreach( var unit in BattleStage.Instance.playerUnits.Values )
                    {
                        unit.gameObject.SetActive( false );
                    }
                    foreach( var unit in BattleStage.Instance.enemyUnits.Values )
                    {
                        unit.gameObject.SetActive( false );
                    }
                }            
            }
            else
            {
                if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "BattleStage On"))
                {
                    unitShow = true;
                    foreach (var unit in BattleStage.Instance.playerUnits.Values)
                    {
                        unit.gameObject.SetActive(true);
                    }
                    foreach (var unit in BattleStage.Instance.enemyUnits.Values)
                    {
                        unit.gameObject.SetActive(true);
                    }
                }
            }
            StartY += YLableStep; StartY += YLableStep;
        }

		// Toggles the stage's Stage object, separate from the BattleStage object itself.
		if (BattleStage.HasInstance)
		{
			if (BattleStage.Instance.Stage.gameObject.activeSelf)
			{
                if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "BattleObject Off"))
				{
                    BattleStage.Instance.Stage.gameObject.SetActive(false);
				}
			}
			else
			{
                if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "BattleObject On"))
				{
                    BattleStage.Instance.Stage.gameObject.SetActive(true);
				}
			}
			StartY += YLableStep; StartY += YLableStep;
		}

        if (BattleStage.HasInstance)
        {
            // Flips the BattleStage drop flag; no object is shown or hidden.
            if (BattleStage.Instance.isOnDropItem)
            {
                if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "IsOnDropItem Off"))
                {
                    BattleStage.Instance.isOnDropItem = false;
                }
            }
            else
            {
                if ( GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "IsOnDropItem On"))
                {
                    BattleStage.Instance.isOnDropItem = true;
                }
            }
            StartY += YLableStep; StartY += YLableStep;
        }

        if (UI_Singleton<GameLayer>.HasInstance)
        {
            // One fixed label; the click checks activeSelf at that moment and inverts it.
            if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "GameLayer On/Off"))
            {
                if( UI_Singleton<GameLayer>.Instance.gameObject.activeSelf )
                    UI_Singleton<GameLayer>.Instance.gameObject.SetActive(false);
                else
                    UI_Singleton<GameLayer>.Instance.gameObject.SetActive(true);
            }
            StartY += YLableStep; StartY += YLableStep;
        }

        // Inspector-assigned objects from here on; unassigned fields are skipped.
        if (TopUI != null)
        {
            if (TopUI.activeSelf)
            {
                if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "TopUI Off"))
                {
                    TopUI.SetActive(false);
                }            
            }
            else
            {
                if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "TopUI On"))
                {
                    TopUI.SetActive(true);
                }
            }
            StartY += YLableStep; StartY += YLableStep;
        }
        
		if (BottomUI != null)
		{
			if (BottomUI.activeSelf)
			{
				if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "BottomUI Off"))
				{
					BottomUI.SetActive(false);
				}            
			}
			else
			{
				if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "BottomUI On"))
				{
					BottomUI.SetActive(true);
				}
			}
            StartY += YLableStep; StartY += YLableStep;
		}

		if (EffectUI != null)
		{
			if (EffectUI.activeSelf)
			{
				if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "EffectUI Off"))
				{
					EffectUI.SetActive(false);
				}            
			}
			else
			{
				if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "EffectUI On"))
				{
					EffectUI.SetActive(true);
				}
			}
			StartY += YLableStep; StartY += YLableStep;
		}
		
		if (this.ChatUI != null)
		{
			if (this.ChatUI.activeSelf)
			{
				if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "ChatUI Off"))
				{
					this.ChatUI.SetActive(false);
				}            
			}
			else
			{
				if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "ChatUI On"))
				{
					this.ChatUI.SetActive(true);
				}
			}
			StartY += YLableStep; StartY += YLableStep;
		}
		
		if (Alert != null)
		{
			if (Alert.activeSelf)
			{
				if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "Alert Off"))
				{
					Alert.SetActive(false);
				}            
			}
			else
			{
				if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "Alert On"))
				{
					Alert.SetActive(true);
				}
			}
			StartY += YLableStep; StartY += YLableStep;
		}

		// PVPUI follows the same pattern: hidden when active, shown when inactive, advancing the
		// cursor only if the field is set.
		if (PVPUI != null)
		{
			if (PVPUI.activeSelf)
			{
				if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "PVPUI Off"))
				{
					PVPUI.SetActive(false);
				}            
			}
			else
			{
				if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "PVPUI On"))
				{
					PVPUI.SetActive(true);
				}
			}
			StartY += YLableStep; StartY += YLableStep;
		}

		// TopUI gets another button in the next slot; both buttons act on the same object and show
		// the same label.
		if (TopUI != null)
		{
			if (TopUI.activeSelf)
			{
				if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "TopUI Off"))
				{
					TopUI.SetActive(false);
				}            
			}
			else
			{
				if (GUI.Button(new Rect(StartX, StartY, buttonWidth, buttonHeight), "TopUI On"))
				{
					TopUI.SetActive(true);
				}
			}
			StartY += YLableStep; StartY += YLableStep;
		}
    }
}
