/*
 * A log entry holding a type, text and creation time. It is published through the event aggregator
 * and handled by TraceFile.
 */
using System;

namespace LicensingDashboard.Models.Log
{
    public class LogMessage
    {
        public eLogMessageType MessageType { get; set; }
        public string MessageStr { get; set; }
        public DateTime MsgDT { get; set; }

        public LogMessage(string msg)
        {
            MsgDT = DateTime.Now;
            MessageType = eLogMessageType.Normal;
            MessageStr = msg;
        }

        public LogMessage(eLogMessageType mt, string msg)
        {
            MsgDT = DateTime.Now;
            MessageType = mt;
            MessageStr = msg;
        }

        /// <summary>
        /// Used for Clear messages: MsgDT stays at DateTime.MinValue and MessageStr stays null.
        /// </summary>
        public LogMessage(eLogMessageType mt)
        {
            MessageType = mt;
        }

    }



}
