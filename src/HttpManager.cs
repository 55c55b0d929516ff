/*
 * Runs HTTP GET and POST requests one at a time through a FIFO queue held by a lazily created
 * component that survives scene loads. The static Get and Post methods wrap their arguments in an
 * HttpQueue, enqueue it and call doRequest, which starts the _download coroutine unless one is
 * already running. _download builds the request and polls it each frame against a 40-second limit.
 * It then maps failures to an HttpStatus, stores any returned cookie, invokes the callback and
 * calls doRequest again to drain the queue. When the queue runs dry, the component destroys its
 * own GameObject and the next call creates a new one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class HttpManager : MonoBehaviour
{
    /// <summary>
    /// Milliseconds, compared against DateTime ticks divided by 10000, so 40000 is 40 seconds
    /// measured from the start of the download, not from enqueueing.
    /// </summary>
    public const int HttpTimeout = 40000;

    // You need to connect with server at least once to use cookie.

    public const string TAG = "HttpManager";
    public enum HttpStatus
    {
        Ok = 200,               // 요청 성공
        BadRequest = 400,       // 멤버없음 / 쿼리 형식이 잘못 / Action 파라 메터가 받는 형식이 잘못 / 받는것이 없음 
        Forbidden = 403,        // 받는 파올이 하나 이상 사라짐
        NotFound = 404,         // 페이지를 찾을 수 없을 때
        ServerException = 500,
        /// <summary>
        /// Unknown and Timeout lie outside the HTTP range and are only produced locally by
        /// _download.
        /// </summary>
        Unknown = 9999,
        Timeout = 10000
    }

    public enum Method
    {
        Get,
        Post
    }

    public delegate void CallbackByte(HttpStatus status, byte[] data);
    public delegate void CallbackString(HttpStatus status, string data);

    /// <summary>
    /// One pending request: its target, method, body (form fields or raw bytes) and callback.
    /// loadTime is stamped by _download when the request actually starts.
    /// </summary>
    class HttpQueue
    {
        public long loadTime;
        public DateTime createTime;

        public string url { get { return m_url; } }
        public Method Method { get { return m_method; } }
        public CallbackByte callBackByte { get { return m_callBackByte; } }
        public CallbackString callBackString { get { return m_callBackString; } }
        public Dictionary<string, string> param { get { return m_param; } }
        public Dictionary<string, byte[]> paramBytes { get { return m_paramBytes; } }
        public byte[] bytes { get { return m_bytes; } }

        private string m_url;
        private Method m_method;
        private CallbackByte m_callBackByte;
        private CallbackString m_callBackString;

        private Dictionary<string, string> m_param;
        private Dictionary<string, byte[]> m_paramBytes;

        private byte[] m_bytes;

        /// <summary>
        /// Raw-bytes form: the array becomes the request body as is. Within this class only the
        /// byte[] Post overload uses it.
        /// </summary>
        public HttpQueue(string url, byte[] param, Method method, CallbackByte callback)
        {
            m_url = url;
            m_bytes = param;
            m_method = method;
            m_callBackByte = callback;

            createTime = DateTime.Now;
            loadTime = 0;
        }

        /// <summary>
        /// Field form: for GET the pairs become the query string, and for POST they become form
        /// fields.
        /// </summary>
        public HttpQueue(string url, Dictionary<string, string> param, Method method, CallbackByte callback)
        {
            m_url = url;
            m_param = param;
            m_method = method;
            m_callBackByte = callback;

            createTime = DateTime.Now;
            loadTime = 0;
        }
    }

    private static HttpManager m_instance;
    private bool m_isInit;

    /// <summary>
    /// m_instance is cleared when the queue empties, and the Unity null check also treats a
    /// destroyed instance as missing, so in either case a fresh GameObject and queue are created
    /// here.
    /// </summary>
    public static HttpManager Instance
    {
        get
        {
            if (!m_instance)
            {
                m_instance = new GameObject(TAG).AddComponent<HttpManager>();
                DontDestroyOnLoad(m_instance);
                // AddComponent has already run Awake, which called _init, so the m_isInit flag
                // makes this second call do nothing.
                m_instance._init();
            }
            return m_instance;
        }
    }

    #region COOKIE
    static string cookieInfo = string.Empty;
    #endregion

    public static void Post(string url, byte[] data, CallbackByte callback)
    {
        Instance.Enqueue(new HttpQueue(url, data, Method.Post, callback));
        Instance.doRequest();
    }

    public static void Post(string url, Dictionary<string, string> param, CallbackByte callback)
    {
        Instance.Enqueue(new HttpQueue(url, param, Method.Post, callback));
        Instance.doRequest();
    }

    public static void Get(string url, Dictionary<string, string> param, CallbackByte callback)
    {
        Instance.Enqueue(new HttpQueue(url, param, Method.Get, callback));
        Instance.doRequest();
    }

    /// <summary>
    /// Built anew for every request so the latest stored cookie is sent; that cookie is the
    /// Set-Cookie header _download saved from an earlier successful response.
    /// </summary>
    protected virtual Dictionary<string, string> GetHeader()
    {
        Dictionary<string, string> headerInfo = new Dictionary<string, string>();
        if (PlayerPrefsManager.isValidCookieInfo())
        {
            headerInfo.Add("COOKIE", PlayerPrefsManager.GetCookieInfo());
        }
        headerInfo.Add("Content-Type", "application/json");
        return headerInfo;
    }

    #region DOWNLOAD
    Queue<HttpQueue> m_downloadQueue;
    HttpQueue m_currentQueue;

    void Enqueue(HttpQueue httpQueue)
    {
        m_downloadQueue.Enqueue(httpQueue);
    }

    bool m_isLoading;

    bool isLoading { get { return m_isLoading; } set { m_isLoading = value; } }

    /// <summary>
    /// The lock and isLoading together allow a single download at a time. A call made while one
    /// runs returns, and the finishing coroutine calls doRequest again to pick up the next entry.
    /// </summary>
    void doRequest()
    {
        lock (this)
        {
            if (isLoading)
                return;
            bool hasQueue = false;
            if (m_downloadQueue.Count > 0)
            {
                hasQueue = true;
                m_currentQueue = m_downloadQueue.Dequeue();
                Log.i(string.Format("[HttpManager] Dequeue\nurl:{0}, method:{1}, callbackByte:{2}, callbackString:{3}\n", m_currentQueue.url, m_currentQueue.Method, m_currentQueue.callBackByte != null, m_currentQueue.callBackString != null));
                StartCoroutine(_download(m_currentQueue));
            }
            else
            {
                // An empty queue tears the manager down, and m_instance is cleared so Instance
                // builds a new one on the next request.
                Destroy(gameObject);
                m_instance = null;
            }
            if (hasQueue)
                Log.i("[HttpManager] Queue count : " + m_downloadQueue.Count + ", url : " + m_currentQueue.url);
        }
    }
    #endregion

    private IEnumerator _download(HttpQueue queue)
    {
        // Ticks are 100 ns, so dividing by 10000 gives milliseconds, matching HttpTimeout.
        queue.loadTime = System.DateTime.Now.Ticks / 10000;
        string url = queue.url;
        // StartCoroutine runs this body up to its first yield before returning, so the flag is
        // already set by the time doRequest finishes.
        isLoading = true;

        string paramLog = string.Empty;
        if (queue.param != null)
        {
            paramLog += "--- Parameter ---\n";
            foreach (KeyValuePair<string, string> _param in queue.param)
            {
                paramLog += _param.Key + " = " + _param.Value + "\n";
            }
            paramLog += "--- End Parameter ---\n";
        }
        else if (queue.paramBytes != null)
        {
            paramLog += "--- Parameter ---\n";
            foreach (KeyValuePair<string, byte[]> _param in queue.paramBytes)
            {
                paramLog += (_param.Key + " = " + _param.Value + "\n");
            }
            paramLog += "--- End Parameter ---\n";
        }
        else
        {
            paramLog += "--- No Parameter ---\n";
        }

        Log.i(Log.Category.Http, string.Format("[HttpManager] {2} \n {0}url:{1}, method:{2}, callbackByte:{3}, callbackString:{4}\n"
            , paramLog, m_currentQueue.url, m_currentQueue.Method, m_currentQueue.callBackByte != null, m_currentQueue.callBackString != null));

        HttpStatus status = HttpStatus.Ok;
        WWW www;
        if (queue.Method == Method.Get)
        {
            string query = string.Empty;
            if (queue.param != null)
            {
                foreach (KeyValuePair<string, string> _param in queue.param)
                {
                    // The first pair is joined with ?, or with & if the URL already has a query.
                    // For example, "a?x=1" with {k: v} becomes "a?x=1&k=v", and "a" becomes
                    // "a?k=v". Keys and values are URL-escaped.
                    query += (query.Length == 0 ? (url.Contains("?") ? "&" : "?") : "&") + WWW.EscapeURL(_param.Key) + "=" + WWW.EscapeURL(_param.Value);
                }
            }
            www = new WWW(url + query, null, GetHeader());
        }
        else if (queue.param != null || queue.paramBytes != null || queue.bytes != null)
        {
            WWWForm wwwForm = new WWWForm();
            if (queue.paramBytes != null)
            {
                foreach (KeyValuePair<string, byte[]> _param in queue.paramBytes)
                {
                    wwwForm.AddBinaryData(_param.Key, _param.Value);
                }
            }
            if (queue.param != null)
            {
                foreach (KeyValuePair<string, string> _param in queue.param)
                {
                    wwwForm.AddField(_param.Key, _param.Value);
                }
            }
            // When raw bytes are present they form the body, and the form built above is not sent.
            if (queue.bytes != null)
            {
                // An empty array issues the request with no body and no custom headers, so neither
                // the cookie nor Content-Type is sent.
                if (queue.bytes.Length == 0)
                    www = new WWW(url);
                else
                    www = new WWW(url, queue.bytes, GetHeader());
            }
            else
            {
                Log.i(Log.Category.Http, "[HttpManager->_download_7] queue:" + queue + " wwwForm.data : " + wwwForm.data + " Header : " + GetHeader());
                
                www = new WWW(url, wwwForm.data, GetHeader());
            }
        }
        else
        {
            www = new WWW(url, null, GetHeader());
        }
        bool isTimeout = false;
        long now;
        // Polled once per frame; on overrun the request is disposed and the loop exits with
        // isTimeout set.
        while (!isTimeout && !www.isDone)
        {
            now = System.DateTime.Now.Ticks / 10000;
            if (now - queue.loadTime > HttpTimeout)
            {
                www.Dispose();
                isTimeout = true;
            }
            yield return null;
        }


        bool error = false;
        if (isTimeout || www.error != null)
        {
            error = true;
            // A timeout yields the text "Unknown", which contains none of the codes below, so it
            // falls through to Timeout. A transport error such as "404 Not Found" maps to
            // NotFound. The codes are tested in the order 404, 400, 403, 500, so the first one
            // found in the text wins.
            string errorString = isTimeout ? HttpStatus.Unknown.ToString() : www.error.ToString();

            if (errorString.Contains(((int)HttpStatus.NotFound).ToString()))
            {
                status = HttpStatus.NotFound;
            }
            else if (errorString.Contains(((int)HttpStatus.BadRequest).ToString()))
            {
                status = HttpStatus.BadRequest;
            }
            else if (errorString.Contains(((int)HttpStatus.Forbidden).ToString()))
            {
                status = HttpStatus.Forbidden;
            }
            else if (errorString.Contains(((int)HttpStatus.ServerException).ToString()))
            {
                status = HttpStatus.ServerException;
            }
            else if (isTimeout)
            {
                status = HttpStatus.Timeout;
            }
            else
            {
                status = HttpStatus.Unknown;
            }
        }
        else
        {
            // The cookie is kept only from successful responses, and GetHeader sends it with later
            // requests.
            if (www.responseHeaders.ContainsKey("SET-COOKIE"))
            {
                PlayerPrefsManager.SetCookieInfo(www.responseHeaders["SET-COOKIE"]);
            }
        }

        // The byte callback takes precedence over the string one. On a timeout the byte callback
        // receives null data, while the string callback receives null on any error.
        object data = null;
        if (queue.callBackByte != null)
        {
            if (!isTimeout)
                data = www.bytes;
            queue.callBackByte(status, (byte[])data);
        }
        else if (queue.callBackString != null)
        {
            if (!error)
                data = www.text;
            queue.callBackString(status, (string)data);
        }

        #region LOG
        string log = string.Empty;
        log += "Status : " + status + "\n";
        if (data != null)
        {
            if (m_currentQueue.callBackByte != null)
            {
                log += "--- Byte Array ---\n";
                byte[] byteArray = (byte[])data;
                for (int i = 0; i < byteArray.Length; i++)
                {
                    log += (i == 0 ? string.Empty : ",") + byteArray[i];
                }
                log += "\n--- End Byte Array ---\n";
            }
            else
            {
                log += ("--- String ---\n" + (string)data);
                log += "\n--- End String ---\n";
            }
        }
        else
        {
            print(data);

            log += "--- No Data ---\n";
        }
        #endregion

        // isLoading must be cleared before doRequest, otherwise doRequest would return at once and
        // the queue would stall.
        www.Dispose();
        isLoading = false;
        doRequest();
    }

    /// <summary>
    /// Guarded so that calls from both Awake and Instance create the queue only once.
    /// </summary>
    private void _init()
    {
        if (!m_isInit)
        {
            m_isInit = true;
            m_downloadQueue = new Queue<HttpQueue>();
        }
    }

    private void Awake()
    {
        _init();
    }

    public static void log(string prefix, string type, string log)
    {
    }
}
