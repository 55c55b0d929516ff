/*
 * Builds a Lorneren event either from JSON or from explicit values: an id, an EventType, two
 * integer lists, a start and end time and an optional rate. Update re-reads every field from the
 * object and refills the lists in place.
 */
using System;
using System.Collections.Generic;
using Lorneren;

namespace Lorneren
{
    public class Event : Nullable
        {
        public int id { get; protected set; }
        public EventType type { get; protected set; }
        public DateTime startDate;
        public DateTime endDate = DateTime.MinValue;

        public List<int> data = new List<int>();
        public List<int> values = new List<int>();

        public int Rate { get; protected set; }

        public Event(JSONObject obj) {
            Update(obj);
        }
        /// <summary>
        /// Stores the given lists themselves, so later Update calls clear and refill the caller's
        /// lists too.
        /// </summary>
        public Event(int id, EventType type, List<int> data, List<int> values, System.DateTime start, System.DateTime end) {

            this.id = id;
            this.type = type;
            this.data = data;
            this.values = values;
            this.startDate = start;
            this.endDate = end;
        }

        public void Update(JSONObject obj){
            id = obj.GetInt("id");
            // id, type, startTime and endTime are read unconditionally, unlike data, values and
            // rate, which are each checked first.
            type = Util.Parse<EventType>(obj.GetString("type"));

            // Cleared before parsing, so a missing key leaves the list empty instead of keeping
            // old entries; a string such as "3/10/25" becomes [3, 10, 25].
            data.Clear();
            if (obj.Get("data") != null) {
                string[] splitArray = obj.GetString("data").Split('/');
                if (0 < splitArray.Length)
                {
                    for (int i = 0; i < splitArray.Length; ++i)
                    {
                        data.Add(int.Parse(splitArray[i]));
                    }
                }
            }

            values.Clear();
            if (obj.Get("values") != null)
            {
                string[] splitArray = obj.GetString("values").Split('/');
                if (0 < splitArray.Length)
                {
                    for (int i = 0; i < splitArray.Length; ++i)
                    {
                        values.Add(int.Parse(splitArray[i]));
                    }
                }

            }

            startDate = DateTime.Parse(obj.GetString("startTime"));
            endDate = DateTime.Parse(obj.GetString("endTime"));


            if (obj.Get("rate") != null) {
                Rate = obj.GetInt("rate");
            }
        }
    }
}
