/*
 * Sends the emoticon set on this cell when clicked, but only while the emoticon UI is waiting.
 */
using UnityEngine;

public class EmoticonCell : MonoBehaviour
{
    public int EmoticonID;

    public void onClick()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

        // This parses as (status == Wait) == false, so the click is ignored unless the UI is in
        // Wait.
        if (UI_Singleton<EmoticonUI>.Instance.status == EmoticonUI.Status.Wait == false)
            return;

        EmoticonData data = EmoticonTable.GetData(EmoticonID);

        if (data)
            UI_Singleton<EmoticonUI>.Instance.ShowMyEmoticon(data);

        // The id is sent even if no local table entry exists for it.
        UI_Singleton<DDWebSocket>.Instance.SendEmoticon(EmoticonID);
    }
}
