/*
 * Downloads an image once at start. When the download finishes without error, it shows the image
 * through this object's UITexture. Clicking the object opens the site.
 */
using UnityEngine;
using GameCore;

public class AdTexture : MonoBehaviour
{
    private string _URL = "http://www.publisher.example/images/logo.png";
    private WWW download;
    private bool firstDownload = true;

    // Use this for initialization
    void Start ()
    {
        download = new WWW(_URL);
	}

    void OnClick()
    {
        Application.OpenURL("http://www.publisher.example/");
    }
	// Update is called once per frame
	void Update () 
    {
        if (firstDownload)
        {
            if(download.isDone)
            {
                // Any non-empty error skips the texture change, but polling still ends below.
                if(download.error == null || download.error.Length == 0 || download.error == string.Empty)
                {
                    UITexture tex = GetComponent<UITexture>();
                    if (download.texture != null)
                        tex.mainTexture = download.texture;
                    tex.MakePixelPerfect();
                    transform.localPosition = new Vector3(-50, 50, 0);
                }
                // Set after a finished download, whether it failed or not, so Update stops
                // checking.
                firstDownload = false;
            }
        }
    }
}
