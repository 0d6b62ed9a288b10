// Stand-in for the Vungle plugin's AdFinishedEventArgs (the game reads none of its fields).
public class AdFinishedEventArgs : System.EventArgs
{
}
