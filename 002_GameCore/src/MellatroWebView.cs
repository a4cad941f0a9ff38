using UnityEngine;

public class MellatroWebView : MonoBehaviour
{
	public string Url;
}
