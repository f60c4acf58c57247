/*
 * Handles presses on the talk screen. A press on the window, or on any button whose name isn't
 * listed, asks the current command to finish and then advances the script. The skip button
 * fast-forwards through the remaining commands until one declines to be skipped.
 */
using UnityEngine;
using System.Linq;

public partial class UI_Talk : MonoBehaviour
{
    private void OnButton(GameObject buttonObj)
	{
        switch (buttonObj.name)
        {
			case "Sprite Window BG":
			default:
				// Only in-range indexes are pressed. Only a command whose OnPress returns true, in
				// practice a TALK whose text has finished, lets the press clear emotions, reset
				// the list scroll and move on.
				if (m_CommandIndex >= 0 && m_CommandIndex < m_Commands.Count)
				{
					if (m_Commands[m_CommandIndex].OnPress())
					{
						ApplyEmotion(Target.ALL, EmoType.NONE);
						Util.ClearPanelScroll(this.m_TalkList, Vector3.zero);
						Next();
					}
				}
				break;
			case "Button Skip Talk":
                {
                    // The loop starts at the current command, which has already run Play, so its
                    // Skip can end it (WAIT stops its tween). Each passed command adds one to
                    // m_CommandIndex, so after a stop the index rests on the command whose Skip
                    // returned false, and that command's later Next moves past it.
                    var rest = m_Commands.Skip(m_CommandIndex);
                    Command_BGM bgmCommand = null;
                    foreach (var command in rest)
                    {
                        ApplyEmotion(Target.ALL, EmoType.NONE);

                        // BGM commands are neither skipped nor played inside the loop; only the
                        // last one passed is played once the loop ends.
                        var comBgm = command as Command_BGM;
                        if (comBgm != null)
                        {
                            bgmCommand = comBgm;
                        }
                        else if (!command.Skip())
                        {
                            break;
                        }

                        m_CommandIndex++;
                    }
                    
                    if (bgmCommand != null)
                    {
                        bgmCommand.Play();
                        bgmCommand = null;
                    }

                    if (m_CommandIndex >= m_Commands.Count)
                        Close();
                    
                    break;
                }
    	}
	}

}
