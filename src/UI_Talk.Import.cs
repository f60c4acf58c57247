/*
 * Turns a talk script file into command objects. Import loads "Event/<name>.txt" asynchronously
 * and hands its text on, then ParseEventData builds one command per non-blank line.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class UI_Talk : MonoBehaviour
{

    private void Import(string file_name, System.Action<string> onComplete)
    {
		string path = "Event/" + file_name + ".txt";
		string text = string.Empty;

		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (AssetModel asset) =>
		{
			TextAsset text_asset = asset.asset as TextAsset;
			// A missing or non-text asset yields an empty string, which parses to no commands.
			text = (text_asset != null) ? (text_asset.text != null) ? text_asset.text : string.Empty : string.Empty;
			text = text.Clone() as string;
			asset.UnloadAssetBundle(true);

			if (onComplete != null)
			{
				onComplete(text);
			}
		}, true, false);
	}

    private void ParseEventData(string text, System.Action onComplete)
    {
        var row = 0;
        var commandName = string.Empty;

        try
        {
            var rows = text.Split(new[] { '\n' });
            for (row = 0; row < rows.Length; ++row)
            {
                var line = rows[row].Trim();
                if (line.Length <= 0)
                {
                    continue;
                }

                // Lines are trimmed, which also strips a trailing \r, and split on every comma
                // with no quoting, so "TALK,L,Hi, you" gives args[2] "Hi" and drops " you".
                var args = line.Split(new[] { ',' });

                var parsedArgs = new List<string>(args);
                
                commandName = parsedArgs[0];
                // The command name selects the nested class Command_<name>. An unknown name gives
                // a null type and creation throws; the catch logs the zero-based row and stops
                // parsing, but onComplete still runs with the commands built so far.
                var classType = System.Type.GetType("UI_Talk+Command_" + commandName);
                var classObj = System.Activator.CreateInstance(classType) as CommandBase;
                // owner is set before Setup because Command_BGM's Setup reads it.
                classObj.owner = this;
                classObj.Setup(parsedArgs);

                m_Commands.Add(classObj);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
            Debug.LogError(string.Format("import error. line:{0} command:{1}", row, commandName));
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }
}
