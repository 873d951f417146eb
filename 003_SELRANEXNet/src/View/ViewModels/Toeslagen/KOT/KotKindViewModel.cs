/*
 * Carries display data for one child's view and for each of the child's current institutions,
 * filled by the caller; neither class computes anything except the two formatted accessibility
 * strings.
 */
using System.Collections.Generic;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT
{
	public class KotKindViewModel : KindViewModel
	{
		/// <summary>
		/// Rebuilt on every read by inserting the inherited VolledigeNaam into the resource
		/// template.
		/// </summary>
		public string A11YOpvangWijzigen => string.Format(Resources.Resources.AC020, VolledigeNaam);
		public string A11YNieuweOpvang => string.Format(Resources.Resources.AC024, VolledigeNaam);
		/// <summary>
		/// These paired flags are independent settable properties, so the caller must set both of
		/// each pair.
		/// </summary>
		public bool GeenKotGehadDitJaar { get; set; }
		public bool KotGehadDitJaar { get; set; }
		public bool HeeftActueleKot { get; set; }
		public bool GeenActueleKot { get; set; }
		public string GeenActueleKotTekst { get; set; }
		/// <summary>
		/// Starts as an empty list, so it can be iterated without a null check unless a caller
		/// assigns null.
		/// </summary>
		public List<InstellingViewModel> ActueleInstellingen { get; set; } = new List<InstellingViewModel>();
		public int AantalOpvangUren { get; set; }
	}

	public class InstellingViewModel
	{
		public string Id { get; set; }
		public string Naam { get; set; }
		public string Adres { get; set; }
		public string Plaats { get; set; }
		public string Land { get; set; }
		public string AdresBuitenland1 { get; set; }
		public string AdresBuitenland2 { get; set; }
		public string AdresBuitenland3 { get; set; }
		public string A11yMeerInfoNaam { get; set; }
		public bool HasNewKooAfgenomenOpvang { get; set; }
		public bool HasDifferencesKooAfgenomenOpvangAndKlantBeeld { get; set; }
		public bool IsUnknownInKlantBeeld { get; set; }
		public Data.Enums.InstellingSoort InstellingSoort { get; set; }
		public Data.Enums.KinderopvangType OpvangType { get; set; }
	}
}
