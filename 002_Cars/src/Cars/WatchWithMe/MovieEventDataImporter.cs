/*
 * Turns two JSON documents into MovieEventData using SimpleJSON. The timeline root array supplies
 * each entry's id. The event root array, read at the same index, supplies that entry's events.
 * Because the two arrays pair by position, they must be the same length. Each event node becomes
 * an EventData holding its weight, layout, image paths, tip texts and animation key.
 */
using I2.Loc.SimpleJSON;
using System;

namespace Cars.WatchWithMe
{
    public class MovieEventDataImporter
    {
        public MovieEventData[] GetMovieEventData(string timelineJSONString, string eventJSONString)
        {
            // Either string being null or empty throws before any parsing is attempted.
            if (string.IsNullOrEmpty(timelineJSONString) || string.IsNullOrEmpty(eventJSONString))
            {
                throw new EmptyJSONException("TimlineDataImporter + Can't parse empty json strings");
            }

            JSONArray timelineJSONArray = GetJSONArrayFromString(timelineJSONString);
            JSONArray eventIDJsonArray = GetJSONArrayFromString(eventJSONString);

            // Pairing is by index, so a length mismatch throws instead of misaligning entries.
            if(timelineJSONArray.Count != eventIDJsonArray.Count)
            {
                throw new JSONArrayMismatchException("TimelineDataImporter + Root JSON arrays for events and timeline data must be same size");
            }

            MovieEventData[] movieEventData = GetTimestampData(timelineJSONArray, eventIDJsonArray);

            return movieEventData;
        }


        JSONArray GetJSONArrayFromString(string jsonString)
        {
            JSONNode node = JSON.Parse(jsonString);
            return node.AsArray;
        }

        private MovieEventData[] GetTimestampData(JSONArray timelineJSONArray, JSONArray eventIDJsonArray)
        {
            var timestampArray = new MovieEventData[timelineJSONArray.Count];

            for (int i = 0; i < timestampArray.Length; i++)
            {
                timestampArray[i] = new MovieEventData();
                // The Guid constructor throws a FormatException if the id text is not a valid Guid
                // format.
                timestampArray[i].ID = new Guid(timelineJSONArray[i]["id"].Value);

                // Element i of the event array belongs to timeline entry i.
                JSONArray eventsDataJSONArray = eventIDJsonArray[i]["events"].AsArray;
                EventData[] eventData = GetMovieEventData(eventsDataJSONArray);
                timestampArray[i].EventData.AddRange(eventData);
            }

            return timestampArray;
        }

        private EventData[] GetMovieEventData(JSONArray eventJSONArray)
        {
            var eventDataArray = new EventData[eventJSONArray.Count];

            for (int i = 0; i < eventJSONArray.Count; i++)
            {
                eventDataArray[i] = GetEventDataFromJSONNode(eventJSONArray[i]);
            }

            return eventDataArray;
        }

        private EventData GetEventDataFromJSONNode(JSONNode node)
        {
            EventData eventData = new EventData();
            eventData.Weight = node["weight"].AsInt;
            JSONNode eventNode = node["event"];
            eventData.Layout = eventNode["layout"].AsInt;
            JSONArray imagesNode = eventNode["images"].AsArray;
            eventData.ImagePaths = GetStringArrayFromJSON(imagesNode);
            JSONArray textNode = eventNode["text"].AsArray;
            eventData.TipTexts = GetStringArrayFromJSON(textNode);
            // ToString gives the node's JSON form, so a string value keeps its quotes; Replace
            // strips them. For example, "\"race_01\"" becomes race_01. This key is what the toy
            // animation table is looked up by.
            var animation = eventNode["bundle_id"].ToString();
            animation = animation.Replace("\"", string.Empty);
            eventData.AnimationKey = animation;

            return eventData;
        }
        
        string[] GetStringArrayFromJSON(JSONArray jsonArray)
        {
            var stringArray = new string[jsonArray.Count];

            for (int i = 0; i < stringArray.Length; i++)
            {
                // Value returns each element's plain string, without JSON quoting.
                stringArray[i] = jsonArray[i].Value;
            }
            
            return stringArray;
        }
    }

    /// <summary>
    /// The class name is prefixed to the caller's message, so the final message starts with
    /// "EmptyJSONException + ".
    /// </summary>
    public class EmptyJSONException : Exception
    {
        static string _prefix = "EmptyJSONException + ";
        public EmptyJSONException(string message) : base(_prefix + message) { }
    }

    /// <summary>
    /// Same prefixing pattern as EmptyJSONException, using this class's name.
    /// </summary>
    public class JSONArrayMismatchException : Exception
    {
        static string _prefix = "JSONArrayMismatchException + ";
        public JSONArrayMismatchException(string message) : base(_prefix + message) { }
    }
}
