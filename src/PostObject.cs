/*
 * Holds the arguments of a Post call that arrived while another request was running, so Post can
 * be replayed with them once the queue reaches it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PostObject 
{
    public string url {get;protected set;}
    public DDWWW.CallbackJSON callback = null;
    public Dictionary<string, object> paramData = new Dictionary<string, object>();
    public bool showIndicator {get;protected set;}

    public PostObject(string url, Dictionary<string, object> paramData, DDWWW.CallbackJSON callback, bool showIndicator)
    {
        this.url = url;
        this.paramData = paramData;
        this.callback = callback;
        this.showIndicator = showIndicator;
    }
}
