/*
 * Walks the user through changing a child's childcare location in three pushed pages: a stop date
 * for the current opvang, then a start date for the new one, then the flow built by
 * NieuweOpvangController. StartOpvangLocatieWijzigen must run first, because it stores the child
 * and the parameters in fields that the later callbacks read. Each page reports back through a
 * callback that pushes the next page.
 */
using System;
using SELRANEX.Net.Data.Models;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.View.Pages.Berichten;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.New;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Berichten
{
    public class ActieBerichtController : BaseController
    {
	    private KotKlantbeeldKindModel _lastKinderopvang;
	    private ActieBerichtOpvanglocatieWijzigenParameters _originalParameters;
	    /// <summary>
	    /// Kept from the first step so that IngangsdatumIngevuld can pass it on to the last page.
	    /// </summary>
	    private DateTime _stopDatumHuidigeOpvang;

	    public Page StartOpvangLocatieWijzigen(KotKlantbeeldKindModel lastKinderopvang, ActieBerichtOpvanglocatieWijzigenParameters parameters)
	    {
		    _lastKinderopvang = lastKinderopvang;
		    _originalParameters = parameters;

		    return new ActieBerichtStopDatumPage
			    { BindingContext = new ActieBerichtStopDatumViewModel(lastKinderopvang,
				    _originalParameters.HuidigIdKoi, _originalParameters.VoorstelStopDatumHuidigeOpvang, EinddatumIngevuld, CancelActieberichtWijziging) };
	    }

		private async void EinddatumIngevuld(DateTime stopDatumHuidigeOpvang)
		{
			_stopDatumHuidigeOpvang = stopDatumHuidigeOpvang;

			var page = new ActieBerichtSelectStartDatePage
				{ BindingContext = new ActieBerichtSelectStartDateViewModel(_lastKinderopvang, _originalParameters.Ingangsdatum, IngangsdatumIngevuld, CancelActieberichtWijziging)};

			await GetCurrentPage().Navigation.PushAsync(page);
		}

	    private async void IngangsdatumIngevuld(DateTime ingangsdatumNieuweOpvang)
	    {
		    // The chosen start date is set on the object that Clone returns, not on
		    // _originalParameters itself.
		    var tempParams = _originalParameters.Clone();
		    tempParams.Ingangsdatum = ingangsdatumNieuweOpvang;
			var viewModel = new NieuweOpvangController();
			await GetCurrentPage().Navigation.PushAsync(viewModel.Start(_lastKinderopvang, tempParams, _stopDatumHuidigeOpvang));
	    }
    }
}
