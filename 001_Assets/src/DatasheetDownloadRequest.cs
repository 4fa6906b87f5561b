/*
 * Request for the datasheet matching an app version and a language id.
 */
using System;

public class DatasheetDownloadRequest : BaseRequest
{
    public string AppVersion = String.Empty;
    public string LanguageId = String.Empty;
}
