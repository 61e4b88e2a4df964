/*
 * One recorded click, holding the app id, position label and creation time in round-trip "O"
 * format; ToString turns it into the JSON object that AppAlliance places in the "click" array.
 */
using System;
using System.Text;

namespace AppAllianceSDK
{
    class ClickedAppInfo
    {
        private ClickedAppInfo()
        {}

        public ClickedAppInfo(string id, string position)
        {
            try
            {
                ID = id;
                // Taken at construction, so a queued click keeps the time it happened, not the
                // time of upload.
                TimeStamp = DateTime.Now.ToString("O");
                Position = position;
            }
            catch
            {}
        }
        
        public string ID { get; private set; }
        public string TimeStamp { get; private set; }
        public string Position { get; private set; }
        
        /// <summary>
        /// Fields are concatenated without escaping, and null is returned if building fails.
        /// </summary>
        public override string ToString()
        {
            try
            {
                //please keep the click info in following sequence.
                StringBuilder builder = new StringBuilder();
                builder.Append("{\"appId\":\"" + ID + "\"");
                builder.Append(",\"time\":\"" + TimeStamp + "\"");
                builder.Append(",\"position\":\"" + Position + "\"}");
                return builder.ToString();
            }
            catch { }
            return null;            
        }
    }
}
