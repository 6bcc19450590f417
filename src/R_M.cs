/*
 * Looks up a message-table record by window id and returns its message or title text. When no
 * record exists for that id, it returns the caller's default, which is empty unless one is given.
 */
using Revolve.Models;

public static class R_M
{
    public static string Msg(string windowId, string defaultMsg = "")
    {
        var masterMessageTableModel = MasterMessageTableModel.GetModelByWindowId(windowId);

        if (masterMessageTableModel != null)
        {
            return masterMessageTableModel.ModelData.Message;
        }

        return defaultMsg;
    }

    public static string Title(string windowId, string defaultTitle = "")
    {
        var masterMessageTableModel = MasterMessageTableModel.GetModelByWindowId(windowId);

        if (masterMessageTableModel != null)
        {
            return masterMessageTableModel.ModelData.Title;
        }

        return defaultTitle;
    }
}
