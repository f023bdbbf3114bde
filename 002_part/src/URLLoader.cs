using UnityEngine;
using System.Collections;

/// <summary>
/// Fetches one URL and raises Complete, or Error when the request fails; Download holds the
/// finished request.
/// </summary>
public class URLLoader : MonoBehaviour
{
	public delegate void URLLoaderEventHandler(URLLoader sender);
	public event URLLoaderEventHandler Complete;
	public event URLLoaderEventHandler Error;
	
	private WWW download;
	public WWW Download
	{
		get { return download; }
	}
	
	public void Load(string url)
	{
		StartCoroutine(LoadURL(url));
	}
	
	private IEnumerator LoadURL(string url)
	{
		download = new WWW(url);
		while (!download.isDone)
		{
			yield return null;
		}
		
		if (string.IsNullOrEmpty(download.error))
		{
			if (Complete != null)
				Complete(this);
		}
		else if (Error != null)
		{
			Error(this);
		}
	}
}
