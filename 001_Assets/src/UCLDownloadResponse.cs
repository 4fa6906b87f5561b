/*
 * Downloaded UCL: its data string together with its view metadata.
 */
using System;

[Serializable]
public class UCLDownloadResponse
{
    public string data;
    public UCLViewResponse uclViewData;
}
