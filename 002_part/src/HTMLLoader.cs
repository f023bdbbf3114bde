using UnityEngine;
using System.Collections;

/// <summary>
/// Runs one request at a time (GET, or POST with a form) and raises LoadComplete when it ends,
/// with IsError telling whether it failed and Response holding the reply text.
/// </summary>
public class HTMLLoader : MonoBehaviour
{
	public delegate void LoadCompleteHandler();
	public event LoadCompleteHandler LoadComplete;
	
	private bool isBusy = false;
	private bool isError = false;
	private string response = string.Empty;
	
	public bool IsBusy
	{
		get { return isBusy; }
	}
	public bool IsError
	{
		get { return isError; }
	}
	public string Response
	{
		get { return response; }
	}
	
	public void Load(string url)
	{
		Load(url, null);
	}
	
	public void Load(string url, WWWForm form)
	{
		isBusy = true;
		StartCoroutine(LoadURL(url, form));
	}
	
	private IEnumerator LoadURL(string url, WWWForm form)
	{
		WWW request = (form == null) ? new WWW(url) : new WWW(url, form);
		while (!request.isDone)
		{
			yield return null;
		}
		
		isError = !string.IsNullOrEmpty(request.error);
		response = isError ? string.Empty : request.text;
		isBusy = false;
		
		if (LoadComplete != null)
		{
			LoadComplete();
		}
	}
}
