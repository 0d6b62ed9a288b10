/*
 * One app of the more-apps list, as the server lists it; star is the rating as an integer string.
 */
using System;

[Serializable]
public class MoreVo
{
    public string title = string.Empty;
    public string description = string.Empty;
    public string star = "0";
    public string thumbnailUrl = string.Empty;
    public string appUrl = string.Empty;
}
