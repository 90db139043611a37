/*
 * Holds one loaded playlist as mutable state: its name, item, group and tag lists, a kind
 * character, a description, URLs, a logo and portal account details. Each field has its own getter
 * and setter, and the constructor simply routes every argument through those setters. Nothing is
 * validated or copied, so nulls and the caller's own list instances are stored as they are.
 */
using System.Collections;
using System.Diagnostics;
using belreren.M3U.Xtream.Entities;

public sealed class PlaylistSnapshot
{
    /// <summary>
    /// Every backing field is hidden from the debugger's variable views, so its value can only be
    /// inspected through the getters.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string name;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IList items;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IList groups;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IList tags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private char kind;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string description;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private MagUserInfo userInfo;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string url;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string logo;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string epgUrl;

    /// <summary>
    /// Arguments are assigned in a different order from the parameters, but each setter only stores
    /// its value, so the order has no effect.
    /// </summary>
    public PlaylistSnapshot(string name, IList items, IList groups, IList tags, char kind, string description, string url, string logo, string epgUrl, MagUserInfo userInfo)
    {
        SetName(name);
        SetItems(items);
        SetGroups(groups);
        SetTags(tags);
        SetKind(kind);
        SetDescription(description);
        SetUserInfo(userInfo);
        SetUrl(url);
        SetLogo(logo);
        SetEpgUrl(epgUrl);
    }

    public string GetName()
    {
        return name;
    }

    public void SetName(string value)
    {
        name = value;
    }

    public IList GetItems()
    {
        return items;
    }

    /// <summary>
    /// The list reference is stored as given, so later changes the caller makes to it are visible
    /// through GetItems.
    /// </summary>
    public void SetItems(IList value)
    {
        items = value;
    }

    public IList GetGroups()
    {
        return groups;
    }

    public void SetGroups(IList value)
    {
        groups = value;
    }

    public IList GetTags()
    {
        return tags;
    }

    public void SetTags(IList value)
    {
        tags = value;
    }

    public char GetKind()
    {
        return kind;
    }

    /// <summary>
    /// Any character is accepted; no set of allowed kinds is enforced here.
    /// </summary>
    public void SetKind(char value)
    {
        kind = value;
    }

    public string GetDescription()
    {
        return description;
    }

    public void SetDescription(string value)
    {
        description = value;
    }

    public MagUserInfo GetUserInfo()
    {
        return userInfo;
    }

    /// <summary>
    /// A null value is stored as is, just like a missing result from
    /// PlaylistLoader.GetUserInfoAsync would be.
    /// </summary>
    public void SetUserInfo(MagUserInfo value)
    {
        userInfo = value;
    }

    public string GetUrl()
    {
        return url;
    }

    public void SetUrl(string value)
    {
        url = value;
    }

    public string GetLogo()
    {
        return logo;
    }

    public void SetLogo(string value)
    {
        logo = value;
    }

    public string GetEpgUrl()
    {
        return epgUrl;
    }

    public void SetEpgUrl(string value)
    {
        epgUrl = value;
    }
}
