/*
 * Wraps a list of key/value pairs as event arguments and indexes them in a dictionary for lookup
 * by key.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MyArgs
{
    public string key;
    public string value;
}

/// <summary>
/// 事件参数
/// </summary>
public class MyEventParameter : EventArgs
{
    public List<MyArgs> commands = new List<MyArgs>();
    public Dictionary<string, string> commandsDic = new Dictionary<string, string>();

    public MyEventParameter(List<MyArgs> commands)
    {
        this.commands = commands;
        for (int i = 0; i < commands.Count; i++)
        {
            MyArgs myArgs = commands[i];
            // Dictionary.Add throws on a repeated or null key, so each key may appear only once in
            // the list.
            commandsDic.Add(myArgs.key, myArgs.value);
        }
    }

    public string GetValue(string key)
    {
        if (!commandsDic.ContainsKey(key))
        {
            // A missing key yields the literal "error" rather than null.
            return "error";
        }
        return commandsDic[key];
    }
}
