// Stand-in hook for the Pixel Crushers Dialogue System: Host.Reset also clears its Lua state, databases and conversation.
using PixelCrushers.DialogueSystem;

namespace UnityEngine
{
	public static partial class Host
	{
		static readonly bool _dialogueSystemHooked = HookDialogueSystem();

		static bool HookDialogueSystem()
		{
			OnReset += () => { DialogueManager.ResetStatics(); Lua.Reset(); Localization.Language = string.Empty; };
			return true;
		}
	}
}
