/*
 * One app offered for coins on the free-coin screen. id is the item's index in
 * PelneVia.InstallApp, which also indexes PelneVia.IconInstallAppList.
 */
using System;

[Serializable]
public class InstallItem
{
    public int id;
    public string name = string.Empty;
    public string description = string.Empty;
    public string iconUrl = string.Empty;
    public string installUrl = string.Empty;
}
