/*
 * Fetches a static Java object over Unity's Android bridge and passes it the event name, value
 * string and currency.
 */
using UnityEngine;

public class AdXTracking
{
    public static void SendAdXEvent(string clientID, string eventname, string valuestr, string currency)
    {
		AndroidJavaClass overrideClass = new AndroidJavaClass("com.AdX.Override.AdXOverride");

		AndroidJavaObject overrideInstance = overrideClass.GetStatic<AndroidJavaObject>("OverrideInstance");

		// When the static field holds null, the event is dropped without any error.
		if (overrideInstance != null)
		{
			// Send event
			overrideInstance.Call("sendEvent", eventname, valuestr, currency);
			overrideInstance.Dispose();
		}
		overrideClass.Dispose();

    }
}
