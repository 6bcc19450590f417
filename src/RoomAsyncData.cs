/*
 * Keeps a player name, a room name and a formatter for room messages. It builds dictionaries with
 * a "name" key plus a "room" or "message" key, and turns them into strings and back through the
 * formatter.
 */
using System.Collections.Generic;
using Revolve.Utility.DataFormatter.Interface;
using Newtonsoft.Json;

public class RoomAsyncData
{
    private IDataFormatter dataFormatter;
    private string name;
    private string room;
    public RoomAsyncData()
    {
    }

    public string Name
    {
        get { return name; }
    }

    public string Room
    {
        get { return room; }
    }

    /// <summary>
    /// Must run before EncodeMessage or DecodeMessage, which use the formatter stored here.
    /// </summary>
    public Dictionary<string, object> InitRoom(string name, string room, IDataFormatter dataFormatter)
    {
        this.name = name;
        this.room = room;
        this.dataFormatter = dataFormatter;
        return new Dictionary<string, object> {{"name", name}, {"room", room}};
    }

    /// <summary>
    /// Uses the name set by InitRoom; before that call, the name entry is null.
    /// </summary>
    public Dictionary<string, object> ConvertCommandMessage(object obj)
    {
        return new Dictionary<string, object> {{"name", name}, {"message", obj}};
    }

    public string EncodeMessage(Dictionary<string, object> message)
    {
        return dataFormatter.StringEncode(message);
    }
    
    public Dictionary<string, object> DecodeMessage(string message)
    {
        return dataFormatter.StringDecode<Dictionary<string, object>>(message);
    }
}
