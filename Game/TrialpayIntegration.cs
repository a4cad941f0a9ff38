/*
 * Opens the partner's Android offer wall and polls its balance web endpoint, reporting to a Unity
 * object through SendMessage. query sends one request at a time and stores the ids. A coroutine on
 * the handler decodes the JSON reply and reports the connection or points. For a nonzero balance
 * it calls withdraw, which reuses those ids to confirm the last transaction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrialpayIntegration
{
	private static MonoBehaviour _handler;
	
	/// <summary>
	/// False until the first good reply, which then sends TrialpayConnectSuccess and
	/// TapPointsLoaded; later replies send TapPointsAwarded. A failed request resets it.
	/// </summary>
	static bool _initDone = false;
	
	static bool _pendingReq = false;
	
	static string _vic = string.Empty;
	static string _sid = string.Empty;
	
	public static void openOfferwall(string vic, string sid)
	{
		AndroidJavaClass tpClass = new AndroidJavaClass("com.trialpay.android.OfferwallActivity");
		tpClass.CallStatic("openOfferwall", vic, sid);
	}
	
	public static void SetCallbackHandler(MonoBehaviour handler)
	{
		_handler = handler;
	}
	
	private static WWW GET(string url, bool needres) {
	    WWW www = new WWW(url);
	    // Without a handler the reply is never read, so no messages are sent.
	    if(_handler != null)
		    _handler.StartCoroutine(WaitForRequest(www, needres));
		return www;
	}

	private static IEnumerator WaitForRequest(WWW results, bool needres)
	{
	    yield return results;
	    _pendingReq = false;
	    if(results.error == null)
		{
			if(needres)
			{
				Hashtable jsonData = MiniJSON.jsonDecode(results.text) as Hashtable;
				if(jsonData != null && jsonData != null)
				{
					Hashtable hashError = jsonData["error"] as Hashtable;
					if(hashError != null)
						yield break;
					string balance = jsonData["balance"].ToString();
					string transID = jsonData["last_transaction_id"].ToString();
					
					if(_handler != null)
					{
						if(!_initDone)
						{
							_initDone = true;
							_handler.SendMessage("TrialpayConnectSuccess", string.Empty);
							_handler.SendMessage("TapPointsLoaded", balance);
						}
						else {
							_handler.SendMessage("TapPointsAwarded", balance);
						}
		
						// Compared as text, so only the exact string "0" skips the withdraw.
						if(balance != "0")
							withdraw(balance, transID);
					}
				}
			}
	    }
		else {
			if(_handler != null)
			{
				_initDone = false;
				_handler.SendMessage("TrialpayConnectFail", string.Empty);
			}
	    }
	}
	
	public static void query(string vic, string sid)
	{
		if(_pendingReq)
			return;
		// Only a handler's coroutine reads the reply and clears the flag.
		_pendingReq = _handler != null;
		_vic = vic;
		_sid = sid;
		
		string url = "https://www.trialpay.com/api/balance/?vic=" + vic + "&sid=" + sid;
		GET(url, true);
	}
	
	public static void withdraw(string balance, string tid)
	{
		string url = "https://www.trialpay.com/api/balance/?vic=" + _vic + "&sid=" + _sid + "&balance=" + balance + "&last_transaction_id=" + tid;
	    GET(url, false);
		
		_vic = string.Empty;
		_sid = string.Empty;
	}
}
