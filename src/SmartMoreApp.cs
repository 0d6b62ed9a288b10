/// <summary>
/// Holds one promoted app's link and image address, both starting empty.
/// </summary>
public class SmartMoreApp {

	public string url = string.Empty;
	public string image = string.Empty;
	
}
