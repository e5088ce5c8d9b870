/// <summary>
/// Groups constant strings: two document identifiers and a fixed marker text.
/// </summary>
public static class CMSConfig
{
	public const string CONTENT_DOC_ID = "YOUR_CONTENT_DOC_ID";
	public const string CONFIG_DOC_ID = "YOUR_CONFIG_DOC_ID";
	public const string MISSING_STRING = "! MISSING !";
}
