/*
 * Sends messages for the on-screen log as LogMessage events published on the UI thread: Info as
 * Normal, Err as Error, and Clear as a text-less Clear message.
 */
using Caliburn.Micro;
using LicensingDashboard.ViewModels;

namespace LicensingDashboard.Models.Log
{
    public class DisplayToUser
    {
        readonly IEventAggregator _evtAgg;

        public DisplayToUser(IEventAggregator evtAgg)
        {
            _evtAgg = evtAgg;
        }
        public void Clear()
        {
            _evtAgg.BeginPublishOnUIThread(new LogMessage(eLogMessageType.Clear));
        }
        public void Info(string msg)
        {
            _evtAgg.BeginPublishOnUIThread(new LogMessage(msg));
        }

        public void Err(string msg)
        {
            _evtAgg.BeginPublishOnUIThread(new LogMessage(eLogMessageType.Error, msg));
        }

    }
}
