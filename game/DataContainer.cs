using System.IO;
using UnityEngine;

/// <summary>
/// Loads T through DataBuilder from the game's data file of the current data set, Data/Root plus
/// the set's postfix. The set ("", "A" or "B") starts from PlayerPrefs "DataSet".
/// </summary>
public static class DataContainer<T> where T : class
{
    private static T data;
    private static string postfix;

    public static T Data
    {
        get
        {
            if (data == null)
            {
                TextAsset asset = Resources.Load<TextAsset>("Data/Root" + GetPostfix());
                using (MemoryStream stream = new MemoryStream(asset.bytes))
                {
                    data = (T)new DataBuilder().Deserialize(stream, null, typeof(T));
                }
            }
            return data;
        }
    }

    public static string GetPostfix()
    {
        if (postfix == null)
        {
            postfix = PlayerPrefs.GetString("DataSet", string.Empty);
        }
        return postfix;
    }

    /// <summary>
    /// Switches the data set; the data is read again from that set's file on next use.
    /// </summary>
    public static void SetPostfix(string value)
    {
        postfix = value;
        data = null;
    }
}
