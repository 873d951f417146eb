/*
 * A plain class with only an empty constructor and no state.
 */
using System.Linq.Expressions;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Controls.Entries
{
	public class SelectionList
	{
		public SelectionList()
		{
		}
	}
}
