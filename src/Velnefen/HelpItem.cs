/*
 * Holds one help entry: group, name, description, six action strings, a tip, an effect type and an
 * image name, all starting empty or None. The Init overloads set group and name, optionally
 * description and effect type, and build Action1 by joining the menu string directly to the name.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace Velnefen
{
	public class HelpItem
    {
		public string Group     = "";
		public string Name      = "";
		public string Description = "";
		public string Action1   = "";
		public string Action2   = "";
		public string Action3   = "";
		public string Action4   = "";
		public string Action5   = "";
		public string Action6   = "";
		public string Tip       = "";
		public EffectType effectType = EffectType.None;
		public string Image = "";

		public HelpItem()
		{

		}

		public void Init( string menu, string group, string name)
		{
			Group = group;
			Name  = name;

			// An empty menu leaves Action1 unchanged, so on a fresh item it stays empty.
			if( menu != "")
			{
				Action1 = menu + name;
			}
		}

		public void Init( string menu, string group, string name, string description)
		{
			Group = group;
			Name  = name;
			if( menu != "")
			{
				Action1 = menu + name;
			}
			Description = description;
		}
		
		public void Init( string menu, string group, string name, string description, EffectType type)
		{
			Group = group;
			Name  = name;
			if( menu != "")
			{
				Action1 = menu + name;
			}
			Description = description;
			effectType = type;
		}
	}
}
