// Stand-in for Caliburn.Micro 3.x (not served here): the message handler interfaces the event
// aggregator delivers to.
namespace Caliburn.Micro
{
    public interface IHandle
    {
    }

    public interface IHandle<TMessage> : IHandle
    {
        void Handle(TMessage message);
    }
}
