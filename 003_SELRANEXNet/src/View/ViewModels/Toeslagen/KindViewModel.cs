/*
 * Display data for one child: name, BSN, photo and accessibility strings, with the BSN shown
 * masked through StringHelper.
 */
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen
{
    public class KindViewModel
    {
        public string BSN { get; set; }
        public string VolledigeNaam { get; set; }

        public string StarredBSN {
            get
            {
                return StringHelper.StarredBSN(BSN);
            }
        }

        public int Index { get; set; }
        public ImageSource Foto { get; set; }
        public bool HasFoto { get; set; }

        /// <summary>
        /// Uses the last three BSN characters, so BSN must be non-null and at least three
        /// characters long, or Substring throws.
        /// </summary>
        public string A11YVolledigeNaam => string.Format(Resources.Resources.AC003, VolledigeNaam, BSN.Substring(BSN.Length - 3));
        public string A11YWijzigFoto => string.Format(Resources.Resources.AC011, VolledigeNaam);
    }
}
