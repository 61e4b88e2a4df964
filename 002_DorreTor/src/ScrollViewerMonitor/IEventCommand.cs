using System.Windows.Input;


namespace ScrollViewerMonitor
{
    public interface IEventCommand:ICommand
    {
        //event handler you want to change to command
        string EventName { get; }
    }
}
