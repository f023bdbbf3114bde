using System;

public class TinyXmlReader
{
	//istant vars
	int idx;
	string xmlString = string.Empty;
	public bool isOpeningTag = false;
	
	//public vars
	public string tagName = string.Empty;
	public string content = string.Empty;
	
	public TinyXmlReader(string newXmlString)
	{
		xmlString = newXmlString;
	}
	public bool Read()
	{
		//find open tag
		if ((idx >= 0) && (idx < xmlString.Length))
		{
			idx = xmlString.IndexOf("<", idx);
		}
		else
		{
			idx = -1;	
		}
		if (idx == -1)
		{
			return false;	
		}
		//get rest of character
		idx++;
		// The tag name is the text between '<' and '>', taken as is. Attributes and self-closing
		// tags are not separated out.
		int closeIdx = xmlString.IndexOf(">", idx);
		if (closeIdx == -1)
		{
			return false;	
		}
		tagName = xmlString.Substring(idx, closeIdx - idx);
		// idx is left on the '>' so the next IndexOf("<") starts from inside the tag's content.
		idx = closeIdx;
		
		//get the rest of the idx value, closing tag or opening tag
		if (tagName.StartsWith("/"))
		{
			isOpeningTag = false;
			tagName = tagName.Remove(0, 1);
		}
		else
		{
			isOpeningTag = true;	
		}
		
		//get the content inside the tag
		if (isOpeningTag)
		{
			//get content for opening tags only
			int contentEndingIdx = xmlString.IndexOf("<", idx);
			// An opening tag with no later '<' fails the read, even though the tag itself was
			// parsed.
			if (contentEndingIdx == -1)
			{
				return false;	
			}
			// The content is the text from just after '>' up to the next '<'. For "<a> x </a>"
			// this gives "x". A tag with nested children gets only the text before its first
			// child.
			content = xmlString.Substring(idx + 1, contentEndingIdx - idx - 1);
			//trim the excess whitespaces
			content = content.Trim();
		}
		return true;
	}
	public bool Read(string endingTag)
	{
		bool isSuccessful = this.Read();
		// This returns false when the closing tag of endingTag is reached, so a loop over
		// Read(name) ends at that element's end.
		if ((tagName == endingTag) && (!isOpeningTag))
		{
			isSuccessful = false;
		}
		return isSuccessful;
	}
}
