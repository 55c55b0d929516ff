using System;
using System.Globalization;

/// <summary>
/// Mailbox message from the server: what it gives (takeType, takeId, takeNumber, reinforcement for
/// dragons), its title per language and when it expires ("dateEnd", "yyyy-MM-dd HH:mm:ss" in UTC).
/// </summary>
public class Message : Nullable
{
    public string text;
    public string textChiT;

    public int id { get; private set; }
    public MessageTakeType takeType { get; private set; }
    public int takeId { get; private set; }
    public int takeNumber { get; private set; }
    public int reinforcement { get; private set; }
    public string textEng { get; private set; }
    public string content { get; private set; }
    public DateTime dateEnd { get; private set; }

    public Message(JSONObject json)
    {
        id = json.GetInt("id");
        takeType = Util.Parse<MessageTakeType>(json.GetString("takeType"));
        takeId = json.GetInt("takeId");
        takeNumber = json.GetInt("takeNumber");
        reinforcement = json.GetInt("reinforcement");
        text = json.GetString("text", string.Empty);
        textEng = json.GetString("textEng", string.Empty);
        textChiT = json.GetString("textChiT", string.Empty);
        content = json.GetString("content", string.Empty);
        dateEnd = DateTime.Parse(json.GetString("dateEnd", "9999-12-31 00:00:00"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    }
}
