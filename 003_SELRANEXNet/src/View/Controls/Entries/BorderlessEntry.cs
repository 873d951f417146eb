/*
 * An Entry subclass that adds no members, so it can be targeted as its own control type.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Controls.Entries
{
    public class BorderlessEntry : Entry
    {
        public BorderlessEntry()
        {
        }
    }
}
