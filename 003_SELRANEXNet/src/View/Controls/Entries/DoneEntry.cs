/*
 * Subclasses Entry with an empty constructor, adding no members of its own.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Controls.Entries
{
	public class DoneEntry : Entry
	{
		public DoneEntry()
		{
		}
	}
}
