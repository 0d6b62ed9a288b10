// Stand-in for the Vungle plugin's AdFinishedEventArgs: how a played ad ended.
public class AdFinishedEventArgs : System.EventArgs
{
    public bool IsCompletedView { get; set; }
}
