/*
 * Reads one tutorial step row into properties. Init and Update both run setDatas, which overwrites
 * every property from the row, so nothing from an earlier row survives.
 */
using UnityEngine;

/// <summary>
/// One tutorial step: what the guide shows (type), where it points (an inventory cell, a quick
/// slot or a screen position) and the step text in the Desc columns.
/// </summary>
public class TutorialData : RHEntity
{
    public enum Type
    {
        Text,
        TutorialBox,
        TouchGuide,
        GainFrame,
        DescPopup
    }

    public enum TouchArea
    {
        None,
        Top,
        Bottom
    }

    public enum InventoryButtonType
    {
        None,
        Select,
        Up
    }

    public TutorialData(JSONObject data = null) : base(null)
    {
        if (data != null)
            this.Init(data);
    }

    /// <summary>
    /// The setters are protected, so only this class and its subclasses can change a step after it
    /// loads.
    /// </summary>
    public Type type { get; protected set; }
    public TouchArea touchArea { get; protected set; }
    public InventoryButtonType inventoryButtonType { get; protected set; }
    public float Delay { get; protected set; }
    public int InventoryIndex { get; protected set; }
    public int QuickSlotIndex { get; protected set; }
    public int GainInventoryCount { get; protected set; }
    public bool Select { get; protected set; }
    public bool IphoneX { get; protected set; }
    public bool CursorReverse { get; protected set; }
    public Vector3 TouchPosition { get; protected set; }

    public override void Init(JSONObject data)
    {
        base.Init(data);
        setDatas(data);
    }

    public override void Update(JSONObject data)
    {
        base.Update(data);
        setDatas(data);
    }

    private void setDatas(JSONObject data)
    {
        // Type has no blank check, unlike the two columns below, which fall back to None when
        // blank.
        type = Util.Parse<Type>(data.GetString("Type"));
        touchArea = string.IsNullOrEmpty(data.GetString("TouchArea")) ? TouchArea.None : Util.Parse<TouchArea>(data.GetString("TouchArea"));
        inventoryButtonType = string.IsNullOrEmpty(data.GetString("InventoryButtonType")) ? InventoryButtonType.None : Util.Parse<InventoryButtonType>(data.GetString("InventoryButtonType"));
        Delay = data.GetFloat("Delay");
        InventoryIndex = data.GetInt("InventoryIndex");
        // QuickSlotIndex defaults to -1 and GainInventoryCount to 1 when the column is absent. The
        // other numbers are read without an explicit default.
        QuickSlotIndex = data.GetInt("QuickSlotIndex", -1);
        GainInventoryCount = data.GetInt("GainInventoryCount", 1);
        // A flag is true only for the value 1; any other value gives false.
        Select = 1 == data.GetInt("Select");
        IphoneX = 1 == data.GetInt("IphoneX");
        CursorReverse = 1 == data.GetInt("CursorReverse");
        // TouchX and TouchY form the point, with z fixed at 0.
        TouchPosition = new Vector3(data.GetFloat("TouchX"), data.GetFloat("TouchY"), 0f);
    }
}
