// Ad ids sent with the ADCLICK log (UIController.OpenFacebook).
public class FarmController
{
	public enum AD
	{
		FACEBOOK,
	}
}
