/*
 * Looks up a configuration group by code; a null, empty or "0" code returns null without
 * searching.
 */
namespace Melratro.Dordanor.Tm
{
	class MessageClassHelper
	{
		public MessageClassHelper()
		{
		}
	
		public Group GetGroup(string groupCode)
		{
			Group target = null;

			if(groupCode != null && groupCode != "0" && groupCode.Length > 0)
			{
				target = TMConfigSearcher.FindGroup(groupCode);
			}
			return target;
		}
	}
}
