/*
 * Keeps an advertisement's id, view count and last view time, read from JSON both in the
 * constructor and on later Update calls.
 */
using UnityEngine;

namespace Lorneren
{
	public class Advertisement : Nullable
	{
        /// <summary>
        /// Stays DateTime.MinValue until JSON or the public setter supplies a date.
        /// </summary>
        private System.DateTime m_lastViewDate = System.DateTime.MinValue;

		public Advertisement(JSONObject obj)
		{
			Update(obj);
		}

        public int id
        { 
            get; protected set; 
        }
        public int viewCount
        { 
            get; protected set; 
        }
        public System.DateTime lastViewDate
        { 
            get
            {
                return m_lastViewDate;
            } 

            set
            {
                m_lastViewDate = value;
            }
        }

        public void Update(JSONObject obj)
        {
            this.id = obj.GetInt("id");
            this.viewCount = obj.GetInt("viewCount");
            if (null != obj.Get("lastViewDate"))
            {
                // DateTime.Parse reads the text using the current culture's formats.
                m_lastViewDate = System.DateTime.Parse(obj.GetString("lastViewDate"));
            }
        }
	}
}
