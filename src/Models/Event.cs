/*
 * Holds one event's details as parsed from a server response. The full constructor copies each
 * argument into its property, and the parameterless one leaves everything at default values.
 */
using System;

namespace Ixnezo.Models
{
    public class Event
    {
        public string EventID { get; set; }
        public System.DateTime StartDate { get; set; }
        public System.DateTime EndDate { get; set; }
        /// <summary>
        /// Kept as the server's raw text, and sent back unchanged as LastDeviceUpdate when the
        /// device registration is checked.
        /// </summary>
        public string LastChangedDate { get; set; }
        public string Description { get; set; }
        public string EventName { get; set; }
        public string CheckedInMsg { get; set; }
        public string CheckedOutMsg { get; set; }
        /// <summary>
        /// Logo image bytes, decoded from base64 by the web service; null when the response carried
        /// no logo.
        /// </summary>
        public byte[] RawLogoImgData { get; set; }
        /// <summary>
        /// Neither constructor sets this, so it stays false unless a caller assigns it.
        /// </summary>
        public bool EventIsActive { get; set; }
        public string InfoButtonURL { get; set; }

        public Event()
        {

        }

        public Event(string eventID, DateTime startDate, DateTime endDate, string eventInfoChangedDate, string eventName, string description, string CIMSG, string COMSG, string infoButtonURL, byte[] RawLogoImgData = null)
        {
            this.EventID = eventID;
            this.StartDate = startDate;
            this.EndDate = endDate;
            this.LastChangedDate = eventInfoChangedDate;
            this.Description = description;
            this.EventName = eventName;
            this.CheckedInMsg = CIMSG;
            this.CheckedOutMsg = COMSG;
            this.InfoButtonURL = infoButtonURL;     
            
            if (RawLogoImgData != null)
            {
                this.RawLogoImgData = RawLogoImgData;
            }
        }
    }
}
